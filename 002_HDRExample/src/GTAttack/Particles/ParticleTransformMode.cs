namespace GTAttack.Particles
{
    /// <summary>
    /// How a ParticleTrigger places the particles it releases.
    /// </summary>
    public enum ParticleTransformMode
    {
        /// <summary>
        /// Released at the trigger's position in world space; they stay where they were released.
        /// </summary>
        Global,

        /// <summary>
        /// Released in the trigger's own space; they move with the trigger.
        /// </summary>
        Local
    }
}

// Stand-in for a ProjectMercury particle (ProjectMercury): how long it has lived.
namespace ProjectMercury
{
    /// <summary>
    /// One live particle of an emitter.
    /// </summary>
    internal struct Particle
    {
        public float Age;
    }
}

using Microsoft.Xna.Framework;
using ProjectMercury;

namespace GTAttack.Particles
{
    /// <summary>
    /// A named particle effect. A ParticleTrigger releases its particles, and the
    /// ParticleSystemManager it is submitted to updates and draws them.
    /// </summary>
    public class ParticleSystem
    {
        public ParticleSystem()
        {
            World = Matrix.Identity;
        }

        /// <param name="name">The effect's name; nothing reads it.</param>
        public ParticleSystem(string name)
            : this()
        {
        }

        public ParticleEffect Effect { get; set; }

        /// <summary>
        /// The transform the particles are drawn with: the trigger's World for particles released
        /// in its local space, identity for particles released in world space.
        /// </summary>
        public Matrix World { get; set; }
    }
}

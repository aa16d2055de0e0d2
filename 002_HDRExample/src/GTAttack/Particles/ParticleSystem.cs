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
            : this(string.Empty)
        {
        }

        public ParticleSystem(string name)
        {
            Name = name;
            World = Matrix.Identity;
        }

        public string Name { get; private set; }

        public ParticleEffect Effect { get; set; }

        /// <summary>
        /// The transform the particles are drawn with: the trigger's World for particles released
        /// in its local space, identity for particles released in world space.
        /// </summary>
        public Matrix World { get; set; }
    }
}

using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Rendering;

namespace GTAttack.Particles
{
    /// <summary>
    /// A scene entity that, while submitted to the object manager, triggers its particle system
    /// at its World position ParticlesPerSecond times a second. Each trigger releases every
    /// emitter's ReleaseQuantity particles.
    /// </summary>
    public class ParticleTrigger : SceneEntity
    {
        private float _pendingTriggers;

        public ParticleSystem ParticleSystem { get; set; }

        public float ParticlesPerSecond { get; set; }

        public ParticleTransformMode TransformMode { get; set; }

        public override void Update(GameTime gametime)
        {
            base.Update(gametime);

            Vector3 position;
            if (TransformMode == ParticleTransformMode.Local)
            {
                position = Vector3.Zero;
                ParticleSystem.World = World;
            }
            else
            {
                position = World.Translation;
                ParticleSystem.World = Matrix.Identity;
            }

            // Fractions carry over, so 50 a second at 30 frames a second triggers 1 or 2 times a frame.
            _pendingTriggers += ParticlesPerSecond * (float)gametime.ElapsedGameTime.TotalSeconds;
            while (_pendingTriggers >= 1f)
            {
                ParticleSystem.Effect.Trigger(position);
                _pendingTriggers -= 1f;
            }
        }
    }
}

// Stand-in for ProjectMercury's ParticleEffect (ProjectMercury): a set of emitters that are
// triggered and updated together.
using Microsoft.Xna.Framework;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
    /// <summary>
    /// A particle effect made of emitters.
    /// </summary>
    public class ParticleEffect
    {
        /// <summary>
        /// The emitters of the effect.
        /// </summary>
        public EmitterCollection Emitters { get; private set; }

        public ParticleEffect()
        {
            Emitters = new EmitterCollection();
        }

        /// <summary>
        /// Triggers every emitter at the given position.
        /// </summary>
        public void Trigger(Vector3 position)
        {
            foreach (Emitter emitter in Emitters)
            {
                emitter.Trigger(position);
            }
        }

        /// <summary>
        /// Ages the particles of every emitter by the elapsed seconds.
        /// </summary>
        public void Update(float deltaSeconds)
        {
            foreach (Emitter emitter in Emitters)
            {
                emitter.Update(deltaSeconds);
            }
        }

        /// <summary>
        /// Returns a copy with copies of the emitters and their modifiers and no live particles.
        /// </summary>
        public ParticleEffect DeepCopy()
        {
            ParticleEffect copy = new ParticleEffect();
            foreach (Emitter emitter in Emitters)
            {
                copy.Emitters.Add(emitter.DeepCopy());
            }
            return copy;
        }
    }
}

// Stand-in for ProjectMercury's Emitter (ProjectMercury.Emitters): keeps its settings, releases
// particles within its budget when triggered and ages them out after its term.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Modifiers;

namespace ProjectMercury.Emitters
{
    /// <summary>
    /// Releases particles and keeps them alive for Term seconds.
    /// </summary>
    public abstract class Emitter
    {
        private List<Particle> _particles = new List<Particle>();

        public string Name { get; set; }

        /// <summary>
        /// The most particles alive at one time.
        /// </summary>
        public int Budget { get; set; }

        /// <summary>
        /// How long a particle lives, in seconds.
        /// </summary>
        public float Term { get; set; }

        /// <summary>
        /// How many particles one trigger releases.
        /// </summary>
        public int ReleaseQuantity { get; set; }

        /// <summary>
        /// A disabled emitter releases nothing; its live particles still age.
        /// </summary>
        public bool Enabled { get; set; }

        public BillboardStyle BillboardStyle { get; set; }
        public Range ReleaseSpeed { get; set; }
        public ColourRange ReleaseColour { get; set; }
        public Range ReleaseOpacity { get; set; }
        public RotationRange ReleaseRotation { get; set; }
        public Texture2D ParticleTexture { get; set; }
        public string ParticleTextureAssetPath { get; set; }
        public EmitterBlendMode BlendMode { get; set; }
        public ModifierCollection Modifiers { get; private set; }

        protected Emitter()
        {
            Modifiers = new ModifierCollection();
        }

        /// <summary>
        /// Releases ReleaseQuantity particles at the position, as far as the budget allows.
        /// </summary>
        public void Trigger(Vector3 position)
        {
            if (!Enabled)
            {
                return;
            }

            int count = System.Math.Min(ReleaseQuantity, Budget - _particles.Count);
            for (int i = 0; i < count; i++)
            {
                _particles.Add(new Particle { Age = 0f });
            }
        }

        /// <summary>
        /// Ages the particles and removes those that have lived their term.
        /// </summary>
        public void Update(float deltaSeconds)
        {
            for (int i = 0; i < _particles.Count; i++)
            {
                Particle particle = _particles[i];
                particle.Age += deltaSeconds;
                _particles[i] = particle;
            }
            _particles.RemoveAll(particle => particle.Age >= Term);
        }

        /// <summary>
        /// Returns a copy with the same settings, copies of the modifiers and no live particles.
        /// </summary>
        public Emitter DeepCopy()
        {
            Emitter copy = (Emitter)MemberwiseClone();
            copy._particles = new List<Particle>();
            copy.Modifiers = new ModifierCollection();
            foreach (Modifier modifier in Modifiers)
            {
                copy.Modifiers.Add(modifier.DeepCopy());
            }
            return copy;
        }
    }
}

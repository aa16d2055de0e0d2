// Stand-in for BEPUphysics' Sphere (BEPUphysics.Entities.Prefabs): a sphere-shaped entity.
using BEPUphysics.Entities;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Entities.Prefabs
{
    /// <summary>
    /// A sphere entity.
    /// </summary>
    public class Sphere : Entity
    {
        public Sphere(Vector3 position, float radius, float mass)
            : base(mass)
        {
            Position = position;
            Radius = radius;
        }

        public float Radius { get; set; }

        internal override BoundingBox GetBoundingBox(Vector3 center, Matrix rotation)
        {
            Vector3 half = new Vector3(Radius);
            return new BoundingBox(center - half, center + half);
        }
    }
}

// Stand-in for BEPUphysics' Box (BEPUphysics.Entities.Prefabs): a box-shaped entity.
using BEPUphysics.Entities;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Entities.Prefabs
{
    /// <summary>
    /// A box entity, Width along X, Height along Y and Length along Z of its local space.
    /// </summary>
    public class Box : Entity
    {
        public Box(Vector3 position, float width, float height, float length, float mass)
            : base(mass)
        {
            Position = position;
            Width = width;
            Height = height;
            Length = length;
        }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Length { get; set; }

        internal override BoundingBox GetBoundingBox(Vector3 center, Matrix rotation)
        {
            Vector3 half = RotatedHalfExtents(new Vector3(Width, Height, Length) * 0.5f, rotation);
            return new BoundingBox(center - half, center + half);
        }
    }
}

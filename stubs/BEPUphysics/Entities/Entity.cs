// Stand-in for BEPUphysics' Entity (BEPUphysics.Entities): a body with a pose, velocities and a
// mass that the space moves.
using System;
using BEPUphysics.Collidables.MobileCollidables;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Entities
{
    /// <summary>
    /// A moving body. Each space update moves it by its velocities. A dynamic entity takes
    /// impulses; a kinematic one (IsDynamic false) only moves as its owner sets it.
    /// </summary>
    public abstract class Entity : ISpaceObject
    {
        protected Entity(float mass)
        {
            Orientation = Quaternion.Identity;
            Mass = mass;
            IsDynamic = true;
            CollisionInformation = new EntityCollidable(this);
        }

        /// <summary>
        /// Position of the centre of mass in world space.
        /// </summary>
        public Vector3 Position { get; set; }

        public Quaternion Orientation { get; set; }

        /// <summary>
        /// Rotation and translation of the entity (no scale).
        /// </summary>
        public Matrix WorldTransform
        {
            get
            {
                Matrix transform = Matrix.CreateFromQuaternion(Orientation);
                transform.Translation = Position;
                return transform;
            }
        }

        public Vector3 LinearVelocity { get; set; }

        /// <summary>
        /// Angular velocity in world space, radians per second about its axis.
        /// </summary>
        public Vector3 AngularVelocity { get; set; }

        public float Mass { get; set; }

        public bool IsDynamic { get; set; }

        public EntityCollidable CollisionInformation { get; private set; }

        /// <summary>
        /// Changes the linear velocity by impulse / Mass. Kinematic entities are not pushed.
        /// </summary>
        public void ApplyLinearImpulse(ref Vector3 impulse)
        {
            if (IsDynamic && Mass > 0)
                LinearVelocity += impulse / Mass;
        }

        /// <summary>
        /// World box of the shape centred at <paramref name="center"/> with the given rotation.
        /// </summary>
        internal abstract BoundingBox GetBoundingBox(Vector3 center, Matrix rotation);

        /// <summary>
        /// Moves the pose by the velocities over <paramref name="dt"/> seconds.
        /// </summary>
        internal void Integrate(float dt)
        {
            Position += LinearVelocity * dt;
            float angle = AngularVelocity.Length() * dt;
            if (angle > 0)
            {
                Quaternion turn = Quaternion.CreateFromAxisAngle(Vector3.Normalize(AngularVelocity), angle);
                Orientation = Quaternion.Normalize(Quaternion.Concatenate(Orientation, turn));
            }
        }

        /// <summary>
        /// Half extents of a rotated box, projected onto the world axes.
        /// </summary>
        internal static Vector3 RotatedHalfExtents(Vector3 half, Matrix rotation)
        {
            return new Vector3(
                Math.Abs(rotation.M11) * half.X + Math.Abs(rotation.M21) * half.Y + Math.Abs(rotation.M31) * half.Z,
                Math.Abs(rotation.M12) * half.X + Math.Abs(rotation.M22) * half.Y + Math.Abs(rotation.M32) * half.Z,
                Math.Abs(rotation.M13) * half.X + Math.Abs(rotation.M23) * half.Y + Math.Abs(rotation.M33) * half.Z);
        }
    }
}

// Stand-in for BEPUphysics' EntityCollidable (BEPUphysics.Collidables.MobileCollidables): the
// collision side of an entity.
using BEPUphysics.Collidables.Events;
using BEPUphysics.Entities;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Collidables.MobileCollidables
{
    /// <summary>
    /// The shape of an entity as the space sees it, placed at the entity's pose.
    /// </summary>
    public class EntityCollidable : Collidable
    {
        private readonly Entity _entity;

        internal EntityCollidable(Entity entity)
        {
            _entity = entity;
            Events = new CollisionEvents<EntityCollidable>();
        }

        public CollisionEvents<EntityCollidable> Events { get; private set; }

        /// <summary>
        /// Position of the shape relative to the entity's centre, in the entity's local space.
        /// </summary>
        public Vector3 LocalPosition { get; set; }

        internal override BoundingBox GetBoundingBox()
        {
            Matrix rotation = Matrix.CreateFromQuaternion(_entity.Orientation);
            return _entity.GetBoundingBox(_entity.Position + Vector3.Transform(LocalPosition, rotation), rotation);
        }

        internal override void OnInitialCollisionDetected(Collidable other, CollidablePairHandler pair)
        {
            Events.RaiseInitialCollisionDetected(this, other, pair);
        }

        internal override void OnCollisionEnded(Collidable other, CollidablePairHandler pair)
        {
            Events.RaiseCollisionEnded(this, other, pair);
        }
    }
}

// Stand-in for BEPUphysics' StaticMesh (BEPUphysics.Collidables): fixed level geometry, here
// reduced to its world bounding box.
using BEPUphysics.Collidables.Events;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Collidables
{
    /// <summary>
    /// Geometry that never moves. It pairs with entities whose boxes overlap its bounds.
    /// </summary>
    public class StaticMesh : Collidable, ISpaceObject
    {
        public StaticMesh(BoundingBox worldBounds)
        {
            Bounds = worldBounds;
            Events = new CollisionEvents<StaticMesh>();
        }

        /// <summary>
        /// The world box the mesh occupies.
        /// </summary>
        internal BoundingBox Bounds { get; set; }

        public CollisionEvents<StaticMesh> Events { get; private set; }

        internal override BoundingBox GetBoundingBox()
        {
            return Bounds;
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

// Stand-in for the BEPUPlugin static mesh (BEPUPlugin.Components): fixed collision for a scene
// object such as a track, covering the object's world bounding sphere.
using BEPUphysics;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Microsoft.Xna.Framework;

namespace BEPUPlugin.Components
{
    /// <summary>
    /// Each mesh gets a collision group of its own, so rules can be defined for it.
    /// </summary>
    public class BEPUStaticMesh : BaseBEPUComponent
    {
        /// <summary>
        /// Raised when an entity begins to overlap the mesh and the pair is reported.
        /// </summary>
        public event InitialCollisionDetectedEventHandler<StaticMesh> CollisionDetected;

        public override ISpaceObject InitializePhysicsEntity()
        {
            StaticMesh mesh = new StaticMesh(Bounds());
            mesh.CollisionRules.Group = new CollisionGroup();
            mesh.ParentComponent = this;
            mesh.Events.InitialCollisionDetected += OnMeshCollisionDetected;
            return mesh;
        }

        /// <summary>
        /// Fits the mesh to where its scene object is now.
        /// </summary>
        protected override void SyncToPhysicsEntity()
        {
            ((StaticMesh)PhysicsEntity).Bounds = Bounds();
        }

        /// <summary>
        /// A static mesh never moves its scene object.
        /// </summary>
        protected override void SyncToParentObject()
        {
        }

        private BoundingBox Bounds()
        {
            return ParentObject != null ? BoundingBox.CreateFromSphere(ParentObject.WorldBoundingSphere) : new BoundingBox();
        }

        private void OnMeshCollisionDetected(StaticMesh sender, Collidable other, CollidablePairHandler pair)
        {
            if (CollisionDetected != null)
                CollisionDetected(sender, other, pair);
        }
    }
}

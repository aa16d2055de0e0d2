// Stand-in for the BEPUPlugin body component (BEPUPlugin.Components): a physics component whose
// space object is one BEPUphysics entity kept in step with its scene object.
using BEPUphysics;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.Entities;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Microsoft.Xna.Framework;

namespace BEPUPlugin.Components
{
    /// <summary>
    /// Owns an entity. When the scene object's World is changed from outside, the entity is moved
    /// there before the next step; after a step, a dynamic entity moves its scene object (a
    /// kinematic one only follows it) unless the scene object was moved during the step. The
    /// entity's centre sits at _CenterOffset from the scene object's origin.
    /// </summary>
    public abstract class BaseBEPUEntity : BaseBEPUComponent
    {
        private bool _isDynamic = true;
        private Vector3 _scale = Vector3.One;
        private Matrix? _syncedWorld;

        /// <summary>
        /// The entity, created on first use.
        /// </summary>
        public override Entity PhysicsEntity
        {
            get { return (Entity)base.PhysicsEntity; }
        }

        public Vector3 LinearVelocity
        {
            get { return PhysicsEntity.LinearVelocity; }
            set { PhysicsEntity.LinearVelocity = value; }
        }

        public Vector3 AngularVelocity
        {
            get { return PhysicsEntity.AngularVelocity; }
            set { PhysicsEntity.AngularVelocity = value; }
        }

        public EntityCollidable CollisionInformation
        {
            get { return PhysicsEntity.CollisionInformation; }
        }

        /// <summary>
        /// False makes the entity kinematic: it follows its scene object and takes no impulses.
        /// </summary>
        public bool IsDynamic
        {
            get { return _isDynamic; }
            set
            {
                _isDynamic = value;
                if (_PhysicsEntity != null)
                    PhysicsEntity.IsDynamic = value;
            }
        }

        /// <summary>
        /// Raised when the entity begins to overlap another collidable whose pair is reported.
        /// </summary>
        public event InitialCollisionDetectedEventHandler<EntityCollidable> CollisionDetected;

        /// <summary>
        /// The entity of this component's shape, at the origin.
        /// </summary>
        protected abstract Entity CreateEntity();

        public override ISpaceObject InitializePhysicsEntity()
        {
            Entity entity = CreateEntity();
            entity.IsDynamic = _isDynamic;
            entity.CollisionInformation.ParentComponent = this;
            entity.CollisionInformation.Events.InitialCollisionDetected += OnEntityCollisionDetected;
            _syncedWorld = null;
            return entity;
        }

        /// <summary>
        /// The entity is placed at its scene object straight away, at rest like a new entity (a
        /// pooled car submitted again does not keep its last race's speed).
        /// </summary>
        protected override void OnSubmitPhysicsEntity()
        {
            _syncedWorld = null;
            SyncToPhysicsEntity();
            PhysicsEntity.LinearVelocity = Vector3.Zero;
            PhysicsEntity.AngularVelocity = Vector3.Zero;
            base.OnSubmitPhysicsEntity();
        }

        /// <summary>
        /// Makes the next step place the entity at its scene object again (after an offset change).
        /// </summary>
        protected void PlaceAgain()
        {
            _syncedWorld = null;
        }

        protected override void SyncToPhysicsEntity()
        {
            if (ParentObject == null || ParentObject.World == _syncedWorld)
                return;
            Matrix world = ParentObject.World;
            Quaternion rotation;
            Vector3 translation;
            world.Decompose(out _scale, out rotation, out translation);
            PhysicsEntity.Orientation = rotation;
            PhysicsEntity.Position = translation + Vector3.Transform(_CenterOffset, rotation);
            _syncedWorld = world;
        }

        protected override void SyncToParentObject()
        {
            // A scene object moved during the step (e.g. by a collision handler) keeps that place;
            // the next step moves the entity there.
            if (ParentObject == null || !PhysicsEntity.IsDynamic || ParentObject.World != _syncedWorld)
                return;
            Quaternion rotation = PhysicsEntity.Orientation;
            ParentObject.World = Matrix.CreateScale(_scale) * Matrix.CreateFromQuaternion(rotation)
                * Matrix.CreateTranslation(PhysicsEntity.Position - Vector3.Transform(_CenterOffset, rotation));
            _syncedWorld = ParentObject.World;
        }

        private void OnEntityCollisionDetected(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            if (CollisionDetected != null)
                CollisionDetected(sender, other, pair);
        }
    }
}

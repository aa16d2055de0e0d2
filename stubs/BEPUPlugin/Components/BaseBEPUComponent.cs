// Stand-in for the BEPUPlugin base physics component (BEPUPlugin.Components): a SunBurn component
// that owns one BEPUphysics space object and puts it into the physics manager's space while its
// scene object is submitted.
using System.Runtime.Serialization;
using BEPUphysics;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace BEPUPlugin.Components
{
    /// <summary>
    /// The physics object is built by InitializePhysicsEntity when the component is added to an
    /// object (OnInitialize) or first asked for. When the object is submitted to an object
    /// manager, the component finds the BEPUPhysicsManager of that manager's scene interface and
    /// OnSubmitPhysicsEntity puts the physics object into its space; removal takes it out again.
    /// </summary>
    public abstract class BaseBEPUComponent : BaseComponentManualSerialization<ISceneEntity>
    {
        protected ISpaceObject _PhysicsEntity;

        /// <summary>
        /// Centre of the physics entity in the scene object's rotated (unscaled) local space.
        /// </summary>
        protected Vector3 _CenterOffset;

        private BEPUPhysicsManager _physicsManager;

        /// <summary>
        /// True once the component's data was read back by SetObjectData.
        /// </summary>
        public bool IsDeserialized { get; private set; }

        public virtual ISpaceObject PhysicsEntity
        {
            get
            {
                if (_PhysicsEntity == null)
                    _PhysicsEntity = InitializePhysicsEntity();
                return _PhysicsEntity;
            }
        }

        /// <summary>
        /// Builds the physics object from the component's settings (null for none).
        /// </summary>
        public abstract ISpaceObject InitializePhysicsEntity();

        /// <summary>
        /// Copies the physics object's state to the scene object, after each step.
        /// </summary>
        protected abstract void SyncToParentObject();

        /// <summary>
        /// Copies changes of the scene object to the physics object, before each step.
        /// </summary>
        protected abstract void SyncToPhysicsEntity();

        /// <summary>
        /// Called by the physics manager after each step.
        /// </summary>
        public virtual void Synchronize()
        {
            SyncToParentObject();
        }

        /// <summary>
        /// For subclasses that react to changes of the parent's component list; the stand-in's
        /// collection does not call it.
        /// </summary>
        public virtual void OnComponentsListChanged()
        {
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            // A copy made by cloning starts unsubmitted.
            _physicsManager = null;
        }

        /// <summary>
        /// Builds a new physics object, so a copy made by cloning gets its own.
        /// </summary>
        public override void OnInitialize()
        {
            base.OnInitialize();
            _PhysicsEntity = InitializePhysicsEntity();
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            if (manager is IObjectManager)
            {
                IManager owned = manager as IManager;
                IManagerServiceProvider provider = owned != null && owned.OwnerSceneInterface != null ? owned.OwnerSceneInterface : SceneInterface.ActiveSceneInterface;
                _physicsManager = provider.GetManager<BEPUPhysicsManager>();
                OnSubmitPhysicsEntity();
            }
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is IObjectManager)
            {
                OnRemovePhysicsEntity();
                _physicsManager = null;
            }
        }

        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
            IsDeserialized = true;
        }

        /// <summary>
        /// Puts the physics object into the space, if the component is submitted and has one.
        /// </summary>
        protected virtual void OnSubmitPhysicsEntity()
        {
            if (_physicsManager != null && PhysicsEntity != null)
                _physicsManager.Add(this);
        }

        /// <summary>
        /// Takes the physics object out of the space, if it is there.
        /// </summary>
        protected virtual void OnRemovePhysicsEntity()
        {
            if (_physicsManager != null)
                _physicsManager.Remove(this);
        }

        internal void PrepareStep()
        {
            SyncToPhysicsEntity();
        }
    }
}

/*
 * Component that keeps a BEPU box trigger on a separate SceneEntity, which follows its parent with
 * an editor-set offset. Submission to an ObjectManager creates that entity, applies the stored
 * dimensions, gives the trigger a fresh collision group and submits the entity. Removal from an
 * ObjectManager reverses these steps. Each update places the helper entity at the parent's world
 * matrix times the offset translation. Dimensions and offset are serialized, and the offset matrix
 * is rebuilt whenever the offset is set or read back.
 */
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Editor;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using BEPUphysics.CollisionRuleManagement;
using GTAttack.Core;

using BEPUPlugin.Components;

namespace HDRExample.Vehicle
{
    public class CarTrigger : BaseComponentManualSerialization<ISceneEntity>
    {
        private Vector3 _dimensions;
        /// <summary>
        /// Gets or sets the trigger's dimensions. This is the height, width, and depth of the trigger.
        /// </summary>
        [EditorProperty(true, MajorGrouping = 20, MinorGrouping = 1, ControlType = ControlType.TransformVector)]
        [EditorNumberPadOptions(2, 0, 99999, 0.1f)]
        public Vector3 Dimensions
        {
            get { return _dimensions; }
            // Writes straight through to the trigger. The value is also applied again when the
            // helper entity is created in OnSubmittedToManager.
            set { _dimensions = value; this.trigger.Dimensions = _dimensions; }
        }

        private Vector3 _offset;
        /// <summary>
        /// Gets or sets the offset position for the trigger in world space.
        /// </summary>
        [EditorNumberPadOptions(2, -99999, 99999, 0.1f)]
        [EditorProperty(true, MajorGrouping = 20, MinorGrouping = 1, ControlType = ControlType.TransformVector)]
        public Vector3 Offset
        {
            get { return _offset; }
            // The setter is the only runtime path that refreshes off, so assigning _offset
            // directly would leave the matrix out of step.
            set { _offset = value; off = Matrix.CreateTranslation(_offset); }
        }

        private Matrix off = Matrix.Identity;  // Offset matrix. Recreated only when offset changes.

        /// <summary>
        /// Fetched from the active game state on submission to an ObjectManager and cleared on
        /// removal.
        /// </summary>
        protected TrackManager TrackManager;

        /// <summary>
        /// Holds the helper entity only between submission and removal, and is null otherwise.
        /// OnUpdate dereferences it, so updates must only run while the component is submitted.
        /// </summary>
        public SceneEntity entity;
        public BEPUBoxTrigger trigger;

        public CarTrigger()
        {
            this.trigger = new BEPUBoxTrigger();
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            // Only ObjectManager submission builds the trigger entity. Any other manager gets just
            // the base behaviour.
            if (manager is ObjectManager)
            {
                this.TrackManager = Application.Instance.ActiveGameState.SunBurn.GetManager<TrackManager>(true);

                //Create box to trigger track deletion
                entity = new SceneEntity();
                trigger.Dimensions = this._dimensions;
                entity.Components.Add(trigger);

                // Every submission creates a new CollisionGroup, so each CarTrigger instance ends
                // up in its own group.
                this.trigger.CollisionInformation.CollisionRules.Group = new CollisionGroup();
                Application.GameState.SunBurn.ObjectManager.Submit(entity);
            }
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is ObjectManager)
            {
                this.TrackManager = null;

                // The trigger is detached before the entity is removed. The component keeps its
                // reference, so a later submission can add the same trigger to a new entity.
                entity.Components.Remove<BEPUBoxTrigger>();
                ((ObjectManager)manager).Remove(entity);
                entity = null;
            }
        }

        public override void OnUpdate(GameTime gametime)
        {
            // The helper's world matrix is the parent's world times the offset translation. With
            // XNA's row-vector order the offset applies after the parent transform, so an Offset
            // of (0, 2, 0) moves the box 2 units up in world space whatever the parent's rotation.
            base.OnUpdate(gametime);

            //Orient trigger box
            entity.World = this.ParentObject.World * off;
        }

        /// <summary>
        /// Reads the serialized data.
        /// </summary>
        /// <param name="info">The info stream.</param>
        /// <param name="context">The context stream.</param>
        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);

            // Both fields are assigned directly, bypassing their setters. That is why off is
            // rebuilt right after reading. The trigger only picks up the new dimensions at its
            // next submission.
            SerializationHelper.DeserializeField(ref _dimensions, info, "_dimensions", false);
            SerializationHelper.DeserializeField(ref _offset, info, "_offset", true);
            off = Matrix.CreateTranslation(_offset);
        }

        /// <summary>
        /// Writes the serialized data.
        /// </summary>
        /// <param name="info">The info stream.</param>
        /// <param name="context">The context stream.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // Uses the same field names that SetObjectData reads, so the two methods must be
            // changed together.
            SerializationHelper.SerializeFieldOrEnum(ref _dimensions, info, "_dimensions");
            SerializationHelper.SerializeFieldOrEnum(ref _offset, info, "_offset");
        }
    }
}

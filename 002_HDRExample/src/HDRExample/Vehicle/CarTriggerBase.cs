/*
 * Base for a box trigger volume that follows a car. It owns a BEPUBoxTrigger placed on a separate
 * SceneEntity, and each update moves that entity to Offset in the car's local frame. On submission
 * to the ObjectManager it creates the entity, sizes the trigger and gives it a collision group. It
 * then registers itself with TrackManager and submits the entity. Removal undoes these steps.
 * Dimensions and Offset are exposed to the editor and serialized, and deserialization rebuilds the
 * offset matrix.
 */
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUPlugin.Components;
using GTAttack.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using System.Runtime.Serialization;

namespace HDRExample.Vehicle
{
    public class CarTriggerBase : BaseComponentManualSerialization<ISceneEntity>
    {

        /// <summary>
        /// Translation matrix for Offset, rebuilt each time Offset is set or read back.
        /// </summary>
        protected Matrix off = Matrix.Identity;

        /// <summary>
        /// Setting Dimensions resizes the live trigger at once, unlike Offset, which only takes
        /// effect on the next OnUpdate.
        /// </summary>
        [EditorProperty(true, MajorGrouping = 20, MinorGrouping = 1, ControlType = ControlType.NumberPad)]
        [EditorNumberPadOptions(2, 0, 99999, 0.1f)]
        public Vector3 Dimensions
        {
            get { return _dimensions; }
            set
            {
                _dimensions = value;
                trigger.Dimensions = _dimensions;
                if (entity != null)
                {
                    center = entity.World.Translation;
                }
            }
        }
        [EditorNumberPadOptions(2, -99999, 99999, 0.1f)]
        [EditorProperty(true, MajorGrouping = 20, MinorGrouping = 1, ControlType = ControlType.NumberPad)]
        public Vector3 Offset
        {
            get { return _offset; }
            set
            {
                _offset = value;
              
                off = Matrix.CreateTranslation(_offset);
                if (entity != null)
                {
                    center = entity.World.Translation;
                }
            }
        }
        /// <summary>
        /// World-space position of the trigger entity, refreshed every update and whenever
        /// Dimensions or Offset change after submission.
        /// </summary>
        public Vector3 center = Vector3.Zero;

        private Vector3 _dimensions;
        private Vector3 _offset;
        public SceneEntity entity;
        public BEPUBoxTrigger trigger;

        public ThreatRegion ColliderRegion;

        public CarTriggerBase()
        {
            // The trigger exists from construction, so the Dimensions setter can write to it
            // before the component is submitted.
            trigger = new BEPUBoxTrigger();

        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            // entity is created only in OnSubmittedToManager, so this needs submission first. The
            // offset is applied in the car's local frame before the car's world transform, so
            // Offset (0, 0, -5) places the trigger 5 units along the car's Forward, whatever its
            // heading.
            entity.World = off * ParentObject.World;
            center = entity.World.Translation;
        }

        protected TrackManager TrackManager;

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            if (manager is ObjectManager)
            {
                TrackManager = Application.Instance.ActiveGameState.SunBurn.GetManager<TrackManager>(true);
                entity = new SceneEntity();
                trigger.Dimensions = _dimensions;
                entity.Components.Add(trigger);
                trigger.CollisionInformation.CollisionRules.Group = new CollisionGroup(1000);
             
                // Registration happens before the entity is submitted, and removal unregisters
                // through TrackManager.carSensors.
                TrackManager.AddAITrigger(this);
                Application.GameState.SunBurn.ObjectManager.Submit(entity);

            }
        }
        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is ObjectManager)
            {
                // This has to run before TrackManager is set to null on the next line.
                TrackManager.carSensors.Remove(this);
                TrackManager = null;
                // The trigger is detached but kept in its field, so a later submission adds the
                // same trigger object to a fresh entity.
                entity.Components.Remove<BEPUBoxTrigger>();
                ((ObjectManager)manager).Remove(entity);
                entity = null;
            }
        }


        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
            SerializationHelper.DeserializeField(ref _dimensions, info, "_dimensions", false);
            SerializationHelper.DeserializeField(ref _offset, info, "_offset", true);
            // Deserialization writes _offset directly and bypasses the Offset setter, so the
            // translation matrix is rebuilt here.
            off = Matrix.CreateTranslation(_offset);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            SerializationHelper.SerializeFieldOrEnum(ref _dimensions, info, "_dimensions");
            SerializationHelper.SerializeFieldOrEnum(ref _offset, info, "_offset");
        }

    }
}

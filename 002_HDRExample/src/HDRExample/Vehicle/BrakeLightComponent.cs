/*
 * Attaches two red point lights to a car entity and brightens them while its driver controller
 * reports braking. The lights are created when the component joins its parent. When it is
 * submitted to a manager, it looks up the controller and submits the lights to the light manager.
 * They are withdrawn when it is removed from an object manager. Each update moves both lights to
 * their local offsets in world space and picks the brake or idle intensity, so OnUpdate depends on
 * the controller found at submission.
 */
using GTAttack.Core;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Shadows;

namespace HDRExample.Vehicle
{
    // To make a component automatically readable/writable in .ssc files, inherit from BaseComponentAutoSerialization instead.
    // Additional information on components is available in the "Creating new Components (Object Behavior)" Wiki page.
    public class BrakeLightComponent : BaseComponent<ISceneEntity>
    {
        /// <summary>
        /// Filled in OnSubmittedToManager by trying PlayerControl, then GI_RaceDriverAIController,
        /// then GhostInputController. OnUpdate calls IsBraking on it every frame.
        /// </summary>
        private RaceDriverAbstractController controller;
        private PointLight leftlight;

        /// <summary>
        /// Offsets are in the parent's local space. OnAddedToParentObject overwrites both with
        /// defaults, so values set through the properties before then are replaced.
        /// </summary>
        private Vector3 offset = Vector3.Zero;
        private PointLight rightlight;

        private Vector3 offsetright = Vector3.Zero;

        public Vector3 Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public Vector3 OffsetRight
        {
            get { return offsetright; }
            set { offsetright = value; }
        }

        #region Overrides

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();

            //default offset
            offset = new Vector3(-2.0f, 1.0f, 4.0f);

            leftlight = new PointLight();
            leftlight.DiffuseColor = new Vector3(1f, 0, 0);
            leftlight.Intensity = 1;
            leftlight.LightingType = LightingType.Realtime;
            leftlight.Radius = 2.6f;
            leftlight.ShadowType = ShadowType.None;

            offsetright = new Vector3(2.0f, 1.0f, 4.0f);

            rightlight = new PointLight();
            rightlight.DiffuseColor = new Vector3(1f, 0, 0);
            rightlight.Intensity = 1;
            rightlight.LightingType = LightingType.Realtime;
            rightlight.Radius = 2.6f;
            rightlight.ShadowType = ShadowType.None;
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            controller = ParentObject.Components.GetComponent<PlayerControl>(false);

            if (controller == null)
            {
                controller = ParentObject.Components.GetComponent<GI_RaceDriverAIController>(false);
            }

            if (controller == null)
            {
                controller = ParentObject.Components.GetComponent<GhostInputController>(true);
            }

            Application.SunBurn.LightManager.Submit(leftlight);
            Application.SunBurn.LightManager.Submit(rightlight);
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);

            // Only removal from an object manager clears the controller and takes the lights out.
            // Removal from any other manager leaves them submitted.
            if (manager is IObjectManager)
            {
                controller = null;
                Application.SunBurn.LightManager.Remove(leftlight);
                Application.SunBurn.LightManager.Remove(rightlight);
            }
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            // The world matrix turns a local offset into a world position: with an unrotated world
            // translated to (10, 0, 0), the default left offset (-2, 1, 4) lands at (8, 1, 4).
            leftlight.Position = Vector3.Transform(Offset, this.ParentObject.World);
            rightlight.Position = Vector3.Transform(OffsetRight, this.ParentObject.World);
            // The lights rise to intensity 2 only while braking during an unpaused race, and glow
            // at 0.3 otherwise.
            if (controller.IsBraking() && !Application.SunBurn.GetManager<TrackManager>(true).RacePaused)
            {
                leftlight.Intensity = rightlight.Intensity = 2;
            }
            else
            {
                leftlight.Intensity = rightlight.Intensity = 0.3f;
            }
        }
        #endregion
    }
}

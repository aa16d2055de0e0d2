/*
 * Drives a BEPU vehicle from whichever controller sits on the same entity, preferring the AI
 * controller, then player control, then a ghost input controller. The lookup runs on the first
 * update and is repeated on each update until both the vehicle and a controller are found. Removal
 * from an object manager clears them, so the next update looks them up again. Every update after
 * that eases the steering angle toward the controller's steering times the vehicle's maximum turn
 * angle and sets speed to throttle times MaxSpeed.
 */
using Microsoft.Xna.Framework;

using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;

using BEPUVehiclePlugin;
using SynapseGaming.LightingSystem.Serialization;

namespace HDRExample.Vehicle
{
    public class CarController : BaseComponentAutoSerialization<ISceneEntity>
    {
        [SerializeMember]
        public float MaxTurnRate { get; set;}
        [SerializeMember]
        public float MaxSpeed { get; set; }
        private bool firstupdate = true;
        BEPUVehicle vehicle = null;
        RaceDriverAbstractController controller = null;

        #region Constructor

        public CarController()
            : base()
        {
        }

        #endregion

        #region Manager Callbacks

        public override void OnRemovedFromManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is IObjectManager)
            {
                this.firstupdate = true;
                this.vehicle = null;
                this.controller = null;
            }
        }
        #endregion

        #region Update

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            if (firstupdate)
            {
                vehicle = ParentObject.Components.GetComponent<BEPUVehicle>(false);
                controller = ParentObject.Components.GetComponent<GI_RaceDriverAIController>(false);
                if (controller == null)
                {
                    controller = ParentObject.Components.GetComponent<PlayerControl>(false);
                }
                if (controller == null)
                {
                    controller = ParentObject.Components.GetComponent<GhostInputController>(false);
                }
                if (vehicle == null || controller == null)
                {
                    return;
                }
                firstupdate = false;
            }

            float degree = this.controller.GetSteering();
            float accel = this.controller.GetThrottle();
            // A lerp factor of 0.75 covers three quarters of the remaining gap per update: from 0
            // toward a target of 0.4, the angle becomes 0.3, then 0.375.
            vehicle.SteeringAngle = MathHelper.Lerp(vehicle.SteeringAngle, vehicle.MaxTurnAngle * degree, 0.75f);
            // Throttle scales MaxSpeed directly: a throttle of 0.5 with MaxSpeed 100 gives a speed
            // of 50.
            vehicle.Speed = accel * MaxSpeed;
        }
        #endregion
    }
}

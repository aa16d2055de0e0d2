/*
 * Feeds a SiraController's steering and throttle into a BEPU vehicle on the same entity. Both are
 * looked up on the first update, and the lookup is retried each update until the vehicle is found;
 * removal from the parent resets them. Each update then moves the steering angle three quarters of
 * the way toward the controller's steering times the maximum turn angle and sets speed to throttle
 * times MaxSpeed.
 */
using Microsoft.Xna.Framework;

using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;

using BEPUVehiclePlugin;
using SynapseGaming.LightingSystem.Serialization;

namespace HDRExample.Vehicle
{
    public class SiraCarController : BaseComponent<ISceneEntity>
    {
        public float MaxTurnRate { get; set; }
        public float MaxSpeed { get; set; }
        private bool firstupdate = true;
        BEPUVehicle vehicle = null;
        SiraController controller = null;

        public SiraCarController()
            : base()
        {
            MaxTurnRate = 0.01f;
            MaxSpeed = 150f;
        }

        #region Create Destroy

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
            this.vehicle = null;
            this.controller = null;
            this.firstupdate = true;
        }

        #endregion

        #region Update
        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            if (this.firstupdate)
            {
                vehicle = ParentObject.Components.GetComponent<BEPUVehicle>(false);
                controller = ParentObject.Components.GetComponent<SiraController>(true);
                if (vehicle == null)
                {
                    return;
                }
                firstupdate = false;
            }

            float degree = this.controller.GetSteering();
            float accel = this.controller.GetThrottle();
            vehicle.SteeringAngle = MathHelper.Lerp(vehicle.SteeringAngle, vehicle.MaxTurnAngle * degree, 0.75f);
            // With a throttle of 0.5 and the default MaxSpeed of 150, the vehicle's speed is 75.
            vehicle.Speed = accel * MaxSpeed;
        }
        #endregion
    }
}

// Stand-in for BEPUphysics' WheelDrivingMotor (BEPUphysics.Vehicle): drives a wheel toward a
// target speed.
namespace BEPUphysics.Vehicle
{
    /// <summary>
    /// Pushes the vehicle along the wheel toward TargetSpeed (units per second), with at most
    /// MaximumForwardForce forward or MaximumBackwardForce backward, and no more than
    /// GripFriction times the load on the wheel.
    /// </summary>
    public class WheelDrivingMotor
    {
        public WheelDrivingMotor(float gripFriction, float maximumForwardForce, float maximumBackwardForce)
        {
            GripFriction = gripFriction;
            MaximumForwardForce = maximumForwardForce;
            MaximumBackwardForce = maximumBackwardForce;
        }

        public float GripFriction { get; set; }

        public float MaximumForwardForce { get; set; }

        public float MaximumBackwardForce { get; set; }

        public float TargetSpeed { get; set; }
    }
}

// Stand-in for BEPUphysics' WheelBrake (BEPUphysics.Vehicle): stops a wheel while braking.
namespace BEPUphysics.Vehicle
{
    /// <summary>
    /// While IsBraking, the wheel slows the vehicle with StaticBrakingFrictionCoefficient times the
    /// load on the wheel instead of driving it. The other coefficients are kept as data.
    /// </summary>
    public class WheelBrake
    {
        public WheelBrake(float kineticBrakingFrictionCoefficient, float staticBrakingFrictionCoefficient, float rollingFrictionCoefficient)
        {
            KineticBrakingFrictionCoefficient = kineticBrakingFrictionCoefficient;
            StaticBrakingFrictionCoefficient = staticBrakingFrictionCoefficient;
            RollingFrictionCoefficient = rollingFrictionCoefficient;
        }

        public float KineticBrakingFrictionCoefficient { get; set; }

        public float StaticBrakingFrictionCoefficient { get; set; }

        public float RollingFrictionCoefficient { get; set; }

        public bool IsBraking { get; set; }
    }
}

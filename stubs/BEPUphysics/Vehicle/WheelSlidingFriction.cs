// Stand-in for BEPUphysics' WheelSlidingFriction (BEPUphysics.Vehicle): holds a wheel against
// sliding sideways.
namespace BEPUphysics.Vehicle
{
    /// <summary>
    /// Slows the vehicle's sideways motion with KineticCoefficient times the load on the wheel.
    /// StaticCoefficient is kept as data.
    /// </summary>
    public class WheelSlidingFriction
    {
        public WheelSlidingFriction(float dynamicCoefficient, float staticCoefficient)
        {
            KineticCoefficient = dynamicCoefficient;
            StaticCoefficient = staticCoefficient;
        }

        public float KineticCoefficient { get; set; }

        public float StaticCoefficient { get; set; }
    }
}

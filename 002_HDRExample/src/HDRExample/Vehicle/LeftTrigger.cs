
/*
 * A CarBoxTrigger whose collider region is set to the left side.
 */
namespace HDRExample.Vehicle
{
    class LeftTrigger : CarBoxTrigger
    {
        public LeftTrigger()
        {
            ColliderRegion = ThreatRegion.Left;

        }
    }
}

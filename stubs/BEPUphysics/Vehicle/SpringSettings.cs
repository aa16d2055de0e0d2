// Stand-in for the type of BEPUphysics' WheelSuspension.SpringSettings (BEPUphysics.Vehicle; name
// invented): the spring constants of a suspension, kept as data.
namespace BEPUphysics.Vehicle
{
    public class SpringSettings
    {
        public float StiffnessConstant { get; set; }

        public float DampingConstant { get; set; }
    }
}

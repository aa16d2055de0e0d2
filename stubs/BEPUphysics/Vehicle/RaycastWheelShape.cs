// Stand-in for BEPUphysics' RaycastWheelShape (BEPUphysics.Vehicle): a wheel shape given by its
// radius.
using Microsoft.Xna.Framework;

namespace BEPUphysics.Vehicle
{
    public class RaycastWheelShape : WheelShape
    {
        public RaycastWheelShape(float radius, Matrix localGraphicTransform)
            : base(radius, localGraphicTransform)
        {
        }
    }
}

// Stand-in for BEPUphysics' WheelShape (BEPUphysics.Vehicle): the shape of a wheel, its steering
// angle and its world transform.
using Microsoft.Xna.Framework;

namespace BEPUphysics.Vehicle
{
    /// <summary>
    /// The shape of a wheel. WorldTransform is refreshed by each space update and by
    /// UpdateWorldTransform.
    /// </summary>
    public abstract class WheelShape
    {
        internal Wheel Wheel;
        private readonly Matrix _localGraphicTransform;

        protected WheelShape(float radius, Matrix localGraphicTransform)
        {
            Radius = radius;
            _localGraphicTransform = localGraphicTransform;
            WorldTransform = Matrix.Identity;
        }

        public float Radius { get; private set; }

        /// <summary>
        /// Kept as data: the stand-in's wheels do not spin.
        /// </summary>
        public bool FreezeWheelsWhileBraking { get; set; }

        /// <summary>
        /// Turn of the wheel in radians about its suspension direction; positive turns right.
        /// </summary>
        public float SteeringAngle { get; set; }

        /// <summary>
        /// The local graphic transform, then the steering turn, placed at the attachment point
        /// on the body.
        /// </summary>
        public Matrix WorldTransform { get; private set; }

        public void UpdateWorldTransform()
        {
            if (Wheel == null || Wheel.Vehicle == null)
                return;
            WorldTransform = _localGraphicTransform * Wheel.LocalSteeringTransform * Matrix.CreateTranslation(Wheel.Suspension.LocalAttachmentPoint) * Wheel.BodyTransform;
        }
    }
}

// Stand-in for BEPUphysics' WheelSuspension (BEPUphysics.Vehicle): where a wheel hangs from its
// vehicle's body.
using Microsoft.Xna.Framework;

namespace BEPUphysics.Vehicle
{
    /// <summary>
    /// The suspension of a wheel. The stand-in's vehicles rest on their wheels, so the wheel sits at
    /// the attachment point; the spring settings and rest length are kept as data.
    /// </summary>
    public class WheelSuspension
    {
        internal Wheel Wheel;

        public WheelSuspension(float stiffnessConstant, float dampingConstant, Vector3 localDirection, float restLength, Vector3 localAttachmentPoint)
        {
            SpringSettings = new SpringSettings();
            SpringSettings.StiffnessConstant = stiffnessConstant;
            SpringSettings.DampingConstant = dampingConstant;
            LocalDirection = Vector3.Normalize(localDirection);
            RestLength = restLength;
            LocalAttachmentPoint = localAttachmentPoint;
        }

        /// <summary>
        /// Attachment point in the body's local space.
        /// </summary>
        public Vector3 LocalAttachmentPoint { get; set; }

        /// <summary>
        /// Direction the spring extends in, in the body's local space (unit length).
        /// </summary>
        internal Vector3 LocalDirection { get; private set; }

        public float RestLength { get; set; }

        public SpringSettings SpringSettings { get; private set; }

        public Vector3 WorldAttachmentPoint
        {
            get { return Vector3.Transform(LocalAttachmentPoint, Wheel.BodyTransform); }
        }

        public Vector3 WorldDirection
        {
            get { return Vector3.TransformNormal(LocalDirection, Wheel.BodyTransform); }
        }
    }
}

// Stand-in for BEPUphysics' Wheel (BEPUphysics.Vehicle): one wheel of a vehicle with its shape,
// suspension, motor, brake and sliding friction.
using Microsoft.Xna.Framework;

namespace BEPUphysics.Vehicle
{
    /// <summary>
    /// A wheel. Its parts are given at construction; the vehicle reads them on every update.
    /// </summary>
    public class Wheel
    {
        public Wheel(WheelShape shape, WheelSuspension suspension, WheelDrivingMotor motor, WheelBrake brake, WheelSlidingFriction slidingFriction)
        {
            Shape = shape;
            Suspension = suspension;
            DrivingMotor = motor;
            Brake = brake;
            SlidingFriction = slidingFriction;
            shape.Wheel = this;
            suspension.Wheel = this;
            LocalForwardDirection = Vector3.Forward;
        }

        public WheelShape Shape { get; private set; }

        public WheelSuspension Suspension { get; private set; }

        public WheelDrivingMotor DrivingMotor { get; private set; }

        public WheelBrake Brake { get; private set; }

        internal WheelSlidingFriction SlidingFriction { get; private set; }

        /// <summary>
        /// The vehicle the wheel was added to, or null.
        /// </summary>
        public Vehicle Vehicle { get; internal set; }

        /// <summary>
        /// Rolling direction of the unsteered wheel in the body's local space.
        /// </summary>
        public Vector3 LocalForwardDirection { get; set; }

        /// <summary>
        /// Rolling direction in world space, steering included.
        /// </summary>
        public Vector3 WorldForwardDirection
        {
            get { return Vector3.TransformNormal(LocalForwardDirection, LocalSteeringTransform * BodyTransform); }
        }

        /// <summary>
        /// The stand-in's vehicles rest on their wheels, so a wheel on a vehicle always has
        /// support.
        /// </summary>
        public bool HasSupport
        {
            get { return Vehicle != null; }
        }

        /// <summary>
        /// The steering turn about the suspension direction (which points down, so a positive
        /// angle turns right).
        /// </summary>
        internal Matrix LocalSteeringTransform
        {
            get { return Matrix.CreateFromAxisAngle(Suspension.LocalDirection, Shape.SteeringAngle); }
        }

        internal Matrix BodyTransform
        {
            get { return Vehicle != null && Vehicle.Body != null ? Vehicle.Body.WorldTransform : Matrix.Identity; }
        }
    }
}

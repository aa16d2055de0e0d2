// Stand-in for BEPUphysics' Vehicle (BEPUphysics.Vehicle): a body that rests on wheels, driven by
// their motors and turned by their steering.
using System;
using System.Collections.Generic;
using BEPUphysics.Entities;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Vehicle
{
    /// <summary>
    /// A vehicle. Each space update it sets its body's velocities from its wheels: the motors (or
    /// brakes) change the speed along the body's forward axis, sliding friction takes away sideways
    /// speed, the wheels hold the body up (no vertical speed), and steered wheels turn the body
    /// about its up axis like a bicycle whose wheelbase runs from the unsteered to the steered
    /// wheels. A kinematic body is left alone.
    /// </summary>
    public class Vehicle : ISpaceObject
    {
        /// <summary>
        /// Gives each wheel its load (body weight shared by the wheels).
        /// </summary>
        private const float Gravity = 9.81f;

        private readonly List<Wheel> _wheels = new List<Wheel>();

        public Vehicle(Entity body)
        {
            Body = body;
        }

        public Entity Body { get; set; }

        public void AddWheel(Wheel wheel)
        {
            _wheels.Add(wheel);
            wheel.Vehicle = this;
        }

        public void RemoveWheel(Wheel wheel)
        {
            if (_wheels.Remove(wheel))
                wheel.Vehicle = null;
        }

        /// <summary>
        /// Sets the body's velocities for a step of <paramref name="dt"/> seconds.
        /// </summary>
        internal void DriveBody(float dt)
        {
            if (Body == null || !Body.IsDynamic || Body.Mass <= 0 || _wheels.Count == 0)
                return;

            Matrix orientation = Matrix.CreateFromQuaternion(Body.Orientation);
            Vector3 forward = orientation.Forward;
            Vector3 right = orientation.Right;
            float forwardSpeed = Vector3.Dot(Body.LinearVelocity, forward);
            float sideSpeed = Vector3.Dot(Body.LinearVelocity, right);
            float share = Body.Mass / _wheels.Count;
            float load = share * Gravity;

            float forwardImpulse = 0;
            float sideImpulse = 0;
            float steeredAngle = 0, steeredAhead = 0, fixedAhead = 0;
            int steered = 0, fixedCount = 0;
            foreach (Wheel wheel in _wheels)
            {
                float limit = 0;
                float target = forwardSpeed;
                if (wheel.Brake != null && wheel.Brake.IsBraking)
                {
                    target = 0;
                    limit = wheel.Brake.StaticBrakingFrictionCoefficient * load;
                }
                else if (wheel.DrivingMotor != null)
                {
                    WheelDrivingMotor motor = wheel.DrivingMotor;
                    target = motor.TargetSpeed;
                    limit = Math.Min(target > forwardSpeed ? motor.MaximumForwardForce : motor.MaximumBackwardForce, motor.GripFriction * load);
                }
                forwardImpulse += MathHelper.Clamp(share * (target - forwardSpeed), -limit * dt, limit * dt);

                if (wheel.SlidingFriction != null)
                {
                    float sideLimit = wheel.SlidingFriction.KineticCoefficient * load * dt;
                    sideImpulse += MathHelper.Clamp(-share * sideSpeed, -sideLimit, sideLimit);
                }

                // Distance of the wheel ahead of the body's centre.
                float ahead = Vector3.Dot(wheel.Suspension.LocalAttachmentPoint, Vector3.Forward);
                if (wheel.Shape.SteeringAngle != 0)
                {
                    steered++;
                    steeredAngle += wheel.Shape.SteeringAngle;
                    steeredAhead += ahead;
                }
                else
                {
                    fixedCount++;
                    fixedAhead += ahead;
                }
            }

            forwardSpeed += forwardImpulse / Body.Mass;
            sideSpeed += sideImpulse / Body.Mass;
            Body.LinearVelocity = forward * forwardSpeed + right * sideSpeed;

            float turnRate = 0;
            if (steered > 0 && fixedCount > 0)
            {
                float wheelBase = steeredAhead / steered - fixedAhead / fixedCount;
                if (wheelBase != 0)
                    turnRate = -forwardSpeed * (float)Math.Tan(steeredAngle / steered) / wheelBase;
            }
            Body.AngularVelocity = orientation.Up * turnRate;
        }

        internal void UpdateWheelTransforms()
        {
            foreach (Wheel wheel in _wheels)
                wheel.Shape.UpdateWorldTransform();
        }
    }
}

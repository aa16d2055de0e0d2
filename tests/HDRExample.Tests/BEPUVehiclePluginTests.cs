using System;
using System.Collections.Generic;
using BEPUPlugin;
using BEPUPlugin.Components;
using BEPUVehiclePlugin;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using Xunit;

namespace HDRExample.Tests
{
    /// <summary>
    /// Drives a car built through the vehicle plug-in: wheels added, then speed, steering and
    /// brakes set on the BEPUVehicle, with the object and physics managers stepping it.
    /// </summary>
    public class BEPUVehiclePluginTests
    {
        /// <summary>
        /// Holds the two managers, so the test needs no scene interface of its own.
        /// </summary>
        private sealed class Managers : IManagerServiceProvider
        {
            public readonly List<IManagerService> All = new List<IManagerService>();

            public T GetManager<T>(bool required = false) where T : class
            {
                return (T)GetManager(typeof(T), required);
            }

            public object GetManager(Type managertype, bool required)
            {
                return All.Find(managertype.IsInstanceOfType);
            }
        }

        [Fact]
        public void VehicleDrivesSteersAndBrakesThroughItsWheels()
        {
            Managers managers = new Managers();
            ObjectManager objects = new ObjectManager(managers);
            BEPUPhysicsManager physics = new BEPUPhysicsManager(managers, true);
            managers.All.Add(objects);
            managers.All.Add(physics);
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
            Action step = () => { objects.Update(frame); physics.Update(frame); };

            SceneObject car = new SceneObject("Car", false);
            BEPUBox body = new BEPUBox();
            car.Components.Add(body);
            BEPUVehicle vehicle = new BEPUVehicle();
            car.Components.Add(vehicle);
            vehicle.VehicleBodyPhysicsComponent = body;
            objects.Submit(car);

            var wheels = new List<BEPUBasicWheel>();
            foreach (Vector3 position in new[] { new Vector3(-1, -0.5f, -1.5f), new Vector3(1, -0.5f, -1.5f), new Vector3(-1, -0.5f, 1.5f), new Vector3(1, -0.5f, 1.5f) })
            {
                BEPUBasicWheel wheel = new BEPUBasicWheel();
                wheel.World = Matrix.CreateTranslation(position);
                wheel.Steerable = position.Z < 0;
                wheel.MaximumForwardForce = 24000;
                wheel.SuspensionRestLength = 0.5f;
                vehicle.AddWheel(wheel);
                objects.Submit(wheel);
                wheels.Add(wheel);
            }

            // AddWheel builds the physics wheel on the physics vehicle from the wheel's settings.
            foreach (BEPUBasicWheel wheel in wheels)
            {
                Assert.Same(vehicle.PhysicsEntity, wheel.Wheel.Vehicle);
                Assert.Equal(24000, wheel.Wheel.DrivingMotor.MaximumForwardForce);
                Assert.Equal(0.5f, wheel.Wheel.Suspension.RestLength);
                Assert.Equal(wheel.World.Translation, wheel.LocalAttachmentPoint);
            }

            // Speed drives the body along its forward axis (-Z).
            vehicle.Speed = 10;
            for (int i = 0; i < 60; i++)
                step();
            Vector3 position1 = body.PhysicsEntity.Position;
            Assert.True(position1.Z < -5, "moved forward: " + position1);
            Assert.Equal(0, position1.X, 3);
            Assert.Equal(position1, car.World.Translation);

            // Steering is clamped to MaxTurnAngle and turns only the steerable (front) wheels.
            vehicle.SteeringAngle = 1;
            Assert.Equal(vehicle.MaxTurnAngle, vehicle.SteeringAngle);
            for (int i = 0; i < 30; i++)
                step();
            foreach (BEPUBasicWheel wheel in wheels)
                Assert.Equal(wheel.Steerable ? vehicle.MaxTurnAngle : 0, wheel.Wheel.Shape.SteeringAngle);
            Assert.True(body.PhysicsEntity.Position.X > position1.X + 0.5f, "turned right: " + body.PhysicsEntity.Position);

            // A wheel's World follows the body: it stays at its attachment point on the body.
            foreach (BEPUBasicWheel wheel in wheels)
            {
                Vector3 expected = Vector3.Transform(wheel.LocalAttachmentPoint, body.PhysicsEntity.WorldTransform);
                Assert.True(Vector3.Distance(expected, wheel.World.Translation) < 1e-3f, "wheel at " + wheel.World.Translation);
            }

            // The brakes reach every wheel and stop the car; releasing them lets it drive again.
            vehicle.ApplyBrake();
            Assert.True(vehicle.IsBraking);
            Assert.All(wheels, wheel => Assert.True(wheel.Wheel.Brake.IsBraking));
            for (int i = 0; i < 60; i++)
                step();
            Assert.True(body.LinearVelocity.Length() < 0.01f, "stopped: " + body.LinearVelocity);
            vehicle.ReleaseBrake();
            Assert.False(vehicle.IsBraking);
            Assert.All(wheels, wheel => Assert.False(wheel.Wheel.Brake.IsBraking));
            step();
            Assert.True(body.LinearVelocity.Length() > 0.01f);

            // A new body: the vehicle built round it keeps the wheels, which can still be removed.
            BEPUBox newBody = new BEPUBox();
            car.Components.Add(newBody);
            vehicle.VehicleBodyPhysicsComponent = newBody;
            Assert.All(wheels, wheel => Assert.Same(vehicle.PhysicsEntity, wheel.Wheel.Vehicle));
            vehicle.RemoveWheel(wheels[0]);
            Assert.Null(wheels[0].Wheel.Vehicle);
        }
    }
}

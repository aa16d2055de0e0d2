using System;
using BEPUPlugin;
using BEPUPlugin.Components;
using BEPUVehiclePlugin;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace BEPUVehiclePlugin.Example
{
    /// <summary>
    /// Builds a car from a box body, a BEPUVehicle and four BEPUBasicWheels, then drives it for
    /// three seconds of game time and prints where the body goes. Nothing is drawn, so no window or
    /// graphics device is created.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            SunBurnInterface sunBurn = new SunBurnInterface(null);
            sunBurn.AddManager(new ObjectManager(sunBurn));
            sunBurn.AddManager(new BEPUPhysicsManager(sunBurn, true));

            SceneObject car = new SceneObject("Car", false);
            BEPUBox body = new BEPUBox();
            body.Dimensions = new Vector3(2, 1, 4);
            car.Components.Add(body);
            BEPUVehicle vehicle = new BEPUVehicle();
            car.Components.Add(vehicle);
            vehicle.VehicleBodyPhysicsComponent = body;
            sunBurn.ObjectManager.Submit(car);

            // Wheels are placed where they sit on the body; the front pair steers.
            AddWheel(sunBurn, vehicle, "FL", new Vector3(-1, -0.5f, -1.5f), true);
            AddWheel(sunBurn, vehicle, "FR", new Vector3(1, -0.5f, -1.5f), true);
            AddWheel(sunBurn, vehicle, "RL", new Vector3(-1, -0.5f, 1.5f), false);
            AddWheel(sunBurn, vehicle, "RR", new Vector3(1, -0.5f, 1.5f), false);

            vehicle.Speed = 20;
            vehicle.SteeringAngle = 0.2f;

            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
            for (int i = 1; i <= 180; i++)
            {
                sunBurn.Update(frame);
                if (i % 30 == 0)
                {
                    Vector3 position = body.PhysicsEntity.Position;
                    Console.WriteLine("t={0:0.0}s  body at ({1:0.00}, {2:0.00}, {3:0.00})  speed {4:0.0}", i / 60.0, position.X, position.Y, position.Z, body.LinearVelocity.Length());
                }
            }
        }

        private static void AddWheel(SunBurnInterface sunBurn, BEPUVehicle vehicle, string name, Vector3 position, bool steerable)
        {
            BEPUBasicWheel wheel = new BEPUBasicWheel();
            wheel.Name = name;
            wheel.World = Matrix.CreateTranslation(position);
            wheel.Steerable = steerable;
            vehicle.AddWheel(wheel);
            sunBurn.ObjectManager.Submit(wheel);
        }
    }
}

using System;
using System.Reflection;
using BEPUPlugin.Components;
using BEPUVehiclePlugin;
using HDRExample.Vehicle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Rendering;

namespace HDRExample.Tests
{
    /// <summary>
    /// The smallest race content the game reads, standing in for the engine scenes and prefabs that
    /// are not written (the content repository hands back an empty Scene and empty prefab groups).
    /// <code>
    /// _game.Do(RaceScene.Install);   // once, on the game thread, before a race loads
    /// car.World = RaceScene.Along(0, 5);   // a pose 5 units past interface 0, facing the way round
    /// </code>
    /// Install fills the Scenes/Track1 object that SceneFactory caches (a "Track" group with a
    /// BEPUStaticMesh, a "StartingGrid" group of four StartGridComponent entities behind interface 0,
    /// a "Loop" group of Interfaces TrackInterface entities round a circle of Radius, and a "Cards"
    /// group of four poker card triggers in each of sets 0 to 2, the first of set 0 at CardSet0 and
    /// of set 1 at CardSet1) and sets CarFactory's templates: six cars (body with BEPUBox,
    /// BEPUVehicle, CarTrigger and CarController, then four BEPUBasicWheel entities with the names
    /// CarFactory tunes), the Sira pace car, Shield and Absorb.
    /// Installing again changes nothing.
    /// </summary>
    public static class RaceScene
    {
        public const float Radius = 100;
        public const int Interfaces = 8;

        /// <summary> Where the poker card triggers stand: beside the grid, off the cars' slots. </summary>
        public static readonly Vector3 CardSet0 = new Vector3(12, 1, 4);
        public static readonly Vector3 CardSet1 = new Vector3(-12, 1, 4);

        public static void Install()
        {
            Scene scene = SceneFactory.Track1Instance();
            if (scene.EntityGroups.Count == 0)
            {
                SceneEntityGroup track = new SceneEntityGroup { Name = "Track" };
                SceneObject ground = Mesh("Ground", new Vector3(150, 1, 150));
                ground.Components.Add(new BEPUStaticMesh());
                track.Entities.Add(ground);

                // Two rows of two behind interface 0; the player takes slot 3.
                SceneEntityGroup grid = new SceneEntityGroup { Name = "StartingGrid" };
                for (int i = 0; i < 4; i++)
                {
                    SceneObject slot = new SceneObject("Grid" + i, false);
                    slot.World = Matrix.CreateTranslation(i % 2 == 0 ? -4 : 4, 0, 12 + 12 * (i / 2));
                    slot.Components.Add(new StartGridComponent { StartingRaceLine = 1 });
                    grid.Entities.Add(slot);
                }

                SceneEntityGroup loop = new SceneEntityGroup { Name = "Loop" };
                for (int i = 0; i < Interfaces; i++)
                {
                    SceneObject gate = new SceneObject("Interface" + i, false);
                    gate.World = Along(i, 0);
                    gate.Components.Add(new TrackInterface { Index = i, Width = 30, Direction = Direction(i) });
                    loop.Entities.Add(gate);
                }

                // Four cards in each of the three sets, as the computer drivers look four ahead:
                // the first of sets 0 and 1 beside the grid, the others far round the loop.
                SceneEntityGroup cards = new SceneEntityGroup { Name = "Cards" };
                for (int set = 0; set < 3; set++)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        Vector3 place = i == 0 && set < 2 ? (set == 0 ? CardSet0 : CardSet1)
                            : Along(2 + (3 * set + i) % 5, 10 * set).Translation + Vector3.Up;
                        cards.Entities.Add(Card(set, place));
                    }
                }

                scene.EntityGroups.Add(track);
                scene.EntityGroups.Add(grid);
                scene.EntityGroups.Add(loop);
                scene.EntityGroups.Add(cards);
            }

            if (CarFactory.Enzo == null || CarFactory.Enzo.Entities.Count == 0)
            {
                CarFactory.Enzo = Car("Enzo", "FL", "FR", "RL", "RR");
                CarFactory.Atilog = Car("Atilog", "FLA", "FRA", "RLA", "RRA");
                CarFactory.Liga = Car("Liga", "FLL", "FRL", "RLL", "RRL");
                CarFactory.Mumati = Car("Mumati", "FLM", "FRM", "RLM", "RRM");
                CarFactory.Pakas = Car("Pakas", "FL", "FR", "RL", "RR");
                CarFactory.Paralo = Car("Paralo", "FL", "FR", "RL", "RR");
                Sira();
                CarFactory.Shield = Mesh("Shield", new Vector3(3, 2, 4));
                CarFactory.Absorb = Mesh("Absorb", new Vector3(3, 2, 4));
            }
        }

        /// <summary>
        /// A pose on the loop, ahead units past interface index (negative: before it), facing the
        /// direction of travel there. The loop runs anticlockwise seen from above, round a centre
        /// Radius to the left of interface 0, which stands at the origin facing -Z.
        /// </summary>
        public static Matrix Along(int index, float ahead)
        {
            double angle = 2 * Math.PI * index / Interfaces;
            Vector3 centre = new Vector3(-Radius, 0, 0);
            Vector3 position = centre + Radius * new Vector3((float)Math.Cos(angle), 0, -(float)Math.Sin(angle));
            return Matrix.CreateRotationY((float)angle) * Matrix.CreateTranslation(position + ahead * Direction(index));
        }

        private static Vector3 Direction(int index)
        {
            double angle = 2 * Math.PI * index / Interfaces;
            return new Vector3(-(float)Math.Sin(angle), 0, -(float)Math.Cos(angle));
        }

        private static SceneEntityGroup Car(string name, params string[] wheels)
        {
            SceneObject body = Mesh(name, new Vector3(1, 0.7f, 2.2f));
            body.Components.Add(new BEPUBox { Dimensions = new Vector3(2, 1.4f, 4.4f) });
            body.Components.Add(new BEPUVehicle());
            // Short enough that a shot, which starts 10 ahead with a radius of 8, misses its own
            // car. The offset is set as the editor sets it, which also builds the offset matrix
            // (CarFactory sets it again for every car but Enzo).
            body.Components.Add(new CarTrigger { Dimensions = new Vector3(2.2f, 1.6f, 3.6f), Offset = Vector3.Zero });
            body.Components.Add(new CarController { MaxSpeed = 40, MaxTurnRate = 1 });

            SceneEntityGroup group = new SceneEntityGroup { Name = name };
            group.Entities.Add(body);
            for (int i = 0; i < 4; i++)
            {
                BEPUBasicWheel wheel = new BEPUBasicWheel(wheels[i], false, null, new BoundingSphere(), new BoundingBox(new Vector3(-0.2f, -0.4f, -0.4f), new Vector3(0.2f, 0.4f, 0.4f)),
                    Matrix.Identity, (VertexBuffer)null, PrimitiveType.TriangleList, 0, 0, 0);
                wheel.World = Matrix.CreateTranslation(i % 2 == 0 ? -1 : 1, -0.6f, i < 2 ? -1.5f : 1.5f);
                wheel.Steerable = i < 2;
                group.Entities.Add(wheel);
            }
            return group;
        }

        /// <summary>
        /// SiraInstance builds the pace car only when it loads the Sira prefab itself, so the
        /// template goes in as that build leaves it: the body driving its wheels, with the pace
        /// car's two controllers in place of the car controller.
        /// </summary>
        private static void Sira()
        {
            SceneEntityGroup sira = Car("Sira", "FLS", "FRS", "RLS", "RRS");
            SceneObject body = (SceneObject)sira.Entities[0];
            BEPUVehicle vehicle = body.Components.GetComponent<BEPUVehicle>();
            vehicle.VehicleBodyPhysicsComponent = body.Components.GetComponent<BEPUBox>();
            CarFactory.sirawheels = new BEPUBasicWheel[4];
            for (int i = 0; i < 4; i++)
            {
                CarFactory.sirawheels[i] = (BEPUBasicWheel)sira.Entities[i + 1];
                vehicle.AddWheel(CarFactory.sirawheels[i]);
            }
            body.Components.Remove<CarController>();
            body.Components.Add(new SiraCarController());
            body.Components.Add(new SiraController());
            CarFactory.sirabody = body;
            CarFactory.Sira = sira;
        }

        private static SceneObject Card(int set, Vector3 position)
        {
            SceneObject card = new SceneObject("Card" + set, false, new CardFaceEffect(GTAttack.Core.Application.Instance.GraphicsDevice), new BoundingSphere(),
                new BoundingBox(new Vector3(-1), new Vector3(1)), Matrix.Identity, (VertexBuffer)null, PrimitiveType.TriangleList, 0, 0, 0);
            card.World = Matrix.CreateTranslation(position);
            card.Components.Add(new BEPUBoxTrigger { Dimensions = new Vector3(2) });
            card.Components.Add(new CardTriggerComponent { Set = set });
            return card;
        }

        /// <summary> An object with the given half extents and no mesh to draw. </summary>
        private static SceneObject Mesh(string name, Vector3 half)
        {
            return new SceneObject(name, false, null, new BoundingSphere(), new BoundingBox(-half, half), Matrix.Identity,
                (VertexBuffer)null, PrimitiveType.TriangleList, 0, 0, 0);
        }

        /// <summary>
        /// The card face shader of a card trigger: an engine effect with the XCo/YCo parameters
        /// (column and row of the card on the sheet) that CardTriggerComponent sets. A basic effect
        /// with two integer parameters added beside its own.
        /// </summary>
        private sealed class CardFaceEffect : BasicEffect, IRenderableEffect
        {
            public CardFaceEffect(GraphicsDevice device)
                : base(device)
            {
                EffectParameter[] parameters = new EffectParameter[Parameters.Count + 2];
                for (int i = 0; i < Parameters.Count; i++)
                    parameters[i] = Parameters[i];
                parameters[Parameters.Count] = IntParameter("XCo");
                parameters[Parameters.Count + 1] = IntParameter("YCo");
                typeof(Effect).GetProperty("Parameters").SetValue(this, Activator.CreateInstance(typeof(EffectParameterCollection),
                    BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { parameters }, null));
            }

            private CardFaceEffect(CardFaceEffect source)
                : base(source)
            {
                DoubleSided = source.DoubleSided;
            }

            public bool DoubleSided { get; set; }

            public override Effect Clone()
            {
                return new CardFaceEffect(this);
            }

            /// <summary> An integer scalar parameter, shaped like the basic effect's own. </summary>
            private EffectParameter IntParameter(string name)
            {
                EffectParameter like = Parameters[0];
                return (EffectParameter)Activator.CreateInstance(typeof(EffectParameter), BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new object[] { EffectParameterClass.Scalar, EffectParameterType.Int32, name, 1, 1, "", like.Annotations, like.Elements, like.StructureMembers, new float[1] }, null);
            }
        }
    }
}

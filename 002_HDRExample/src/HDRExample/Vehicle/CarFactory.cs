/*
 * Builds race cars from SunBurn prefabs, loading each model's prototype once and cloning it for
 * every new car. Get hands off to GetCar. For AI and ghost drivers, GetCar reuses or fills one of
 * three pooled slots per car type; for each local player it keeps one car per type. It then adds
 * or removes controller, weapon, card and networking components to match HDRGame.gameType and
 * HDRGame.raceStyle, and submits the body and its four wheels to the SunBurn object manager.
 * MakeNewCar and MakePlayerCar tune each model's BEPU body and wheels and store the wheels in
 * AllWheels or PlayerWheels, which GetCar reads afterwards. A single Sira car and cloned Shield
 * and Absorb objects are kept alongside.
 */
using System.Collections.Generic;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Shadows;
using SynapseGaming.LightingSystem.Editor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using BEPUVehiclePlugin;
using BEPUPlugin.Components;
using GTAttack.Core;
using Indiefreaks.AceOnSteroids;

namespace HDRExample.Vehicle
{
    public static class CarFactory
    {
        /// <summary>
        /// Prototype groups, one per model, each loaded on first use by the matching Instance
        /// method. Callers get clones of Enzo to Paralo. Sira is the exception: its one group is
        /// used directly.
        /// </summary>
        public static SceneEntityGroup Enzo = null;
        public static SceneEntityGroup Atilog = null;
        public static SceneEntityGroup Liga = null;
        public static SceneEntityGroup Mumati = null;
        public static SceneEntityGroup Pakas = null;
        public static SceneEntityGroup Paralo = null;
        public static SceneEntityGroup Sira = null;
        /// <summary>
        /// Prototype objects for ShieldInstance and AbsorbInstance; each call returns a fresh clone
        /// rather than the stored object.
        /// </summary>
        public static SceneObject Shield = null;
        public static SceneObject Absorb = null;

        /// <summary>
        /// Pool of AI and ghost car bodies per car type, three slots per type. A slot is filled by
        /// MakeNewCar the first time ActiveCounts points at it and is reused on later requests that
        /// land on the same slot.
        /// </summary>
        static Dictionary<CarType, SceneObject[]> AllCars = new Dictionary<CarType, SceneObject[]>();
        /// <summary>
        /// Wheels of the pooled cars, indexed as [slot, wheel] in a 3 by 4 grid per type. Wheel
        /// order follows the prefab's entity order, skipping entity 0, which is the body.
        /// </summary>
        static Dictionary<CarType, SceneObject[,]> AllWheels = new Dictionary<CarType, SceneObject[,]>();

        public static SceneObject EnzoPlayer = null;
        public static SceneObject AtilogPlayer = null;
        public static SceneObject LigaPlayer = null;
        public static SceneObject MumatiPlayer = null;
        public static SceneObject PakasPlayer = null;
        public static SceneObject ParaloPlayer = null;

        /// <summary>
        /// Per car type, the pool slot the next AI or ghost request will use. GetCar raises it by
        /// one after each such request, and nothing in this class lowers it. Because the pools hold
        /// three slots, it must be 0, 1 or 2 whenever GetCar or MakeNewCar reads it.
        /// </summary>
        public static Dictionary<CarType, int> ActiveCounts = new Dictionary<CarType, int>();
        /// <summary>
        /// The first local player's car for each type. It is built once by MakePlayerCar and handed
        /// back, with its components adjusted, on every later request for that type.
        /// </summary>
        public static Dictionary<CarType, SceneObject> PlayerCars = new Dictionary<CarType, SceneObject>();
        /// <summary>
        /// The second local player's car for each type, built and reused the same way as PlayerCars
        /// but kept separate, so both players can drive the same model.
        /// </summary>
        public static Dictionary<CarType, SceneObject> PlayerCars2 = new Dictionary<CarType, SceneObject>();
        /// <summary>
        /// The four wheels of the first player's car per type. MakePlayerCar writes into an array
        /// that must already be stored under the car type. No code in this class adds keys here, so
        /// the entry must exist before GetCar is asked for a Player or Player2 car of that type.
        /// </summary>
        public static Dictionary<CarType, SceneObject[]> PlayerWheels = new Dictionary<CarType, SceneObject[]>();
        /// <summary>
        /// Same as PlayerWheels, but for the second local player's cars.
        /// </summary>
        public static Dictionary<CarType, SceneObject[]> PlayerWheels2 = new Dictionary<CarType, SceneObject[]>();

        /// <summary>
        /// The one Sira body, taken from the Sira prototype group itself rather than from a clone,
        /// so every SiraInstance call returns this same object.
        /// </summary>
        public static SceneObject sirabody = null;
        /// <summary>
        /// The Sira's four wheels in prefab order. RemoveSira and resubmission walk them by index 0
        /// to 3.
        /// </summary>
        public static BEPUBasicWheel[] sirawheels = null;
        /// <summary>
        /// True while the Sira body and wheels are submitted to the object manager. It keeps
        /// SiraInstance from submitting twice and RemoveSira from removing objects that are not in
        /// the scene.
        /// </summary>
        public static bool isSiraActive = false;

        #region Management

        /// <summary>
        /// Returns a ready car for props.car and props.controller, creating it on first need and
        /// otherwise reusing a cached one. Components on a reused car are reconciled with the
        /// current game type and race style instead of being rebuilt. The body and its wheels are
        /// submitted to the SunBurn object manager on every call, so the caller receives a car that
        /// is already in the scene.
        /// </summary>
        static SceneObject GetCar(CarProperties props)
        {
            SceneObject CarInstance = null;

            WeaponComponent weapons = null;
            // Only AI, Ghost, Player and Player2 have cases. Any other controller value leaves
            // CarInstance null, and null is returned.
            switch (props.controller)
            {
                case ControllerType.AI:
                case ControllerType.Ghost:

                    #region Management

                    // There are three situations: the type has a pool and the current slot is
                    // empty or filled; the type has a count but no pool yet; or the type has never
                    // been requested. Each ends with CarInstance set to the car in slot
                    // ActiveCounts[props.car].
                    if (ActiveCounts.ContainsKey(props.car))
                    {
                        if (AllCars.ContainsKey(props.car))
                        {
                            // An empty slot means this slot index has never been used for this
                            // type, so a car is built and stored. A filled slot is reused as is.
                            if (AllCars[props.car][ActiveCounts[props.car]] == null)
                            {
                                MakeNewCar(ref props, ref CarInstance);
                                AllCars[props.car][ActiveCounts[props.car]] = CarInstance;
                            }
                            else
                            {
                                // A reused car still carries the components from its previous use.
                                // The branches below add or remove pieces based on which
                                // controller is present, so a car that last raced as AI can come
                                // back as a ghost.
                                CarInstance = AllCars[props.car][ActiveCounts[props.car]];
                            }
                        }
                        else
                        {
                            // Creates the three body slots and the 3 by 4 wheel grid for this type
                            // before MakeNewCar runs, because MakeNewCar writes the wheels
                            // straight into AllWheels at the current slot.
                            AllCars.Add(props.car, new SceneObject[3]);
                            AllWheels.Add(props.car, new SceneObject[3, 4]);
                            MakeNewCar(ref props, ref CarInstance);

                            AllCars[props.car][ActiveCounts[props.car]] = CarInstance;

                            // Gives the car a front trigger box 11.56 wide, 10 high and 120 long.
                            // Its offset puts it 5 up and 68 toward negative Z, the side where the
                            // front wheels are attached.
                            FrontTrigger ft = new FrontTrigger();
                            CarInstance.Components.Add(ft);
                            ft.Dimensions = new Vector3(11.56f, 10.0f, 120.0f);
                            ft.Offset = new Vector3(0.0f, 5.0f, -68.0f);
                        }
                    }
                    else
                    {
                        // First request for this type: the count starts at 0, so this car fills
                        // slot 0 and the increment at the end of the case moves the next request
                        // to slot 1.
                        ActiveCounts.Add(props.car, 0);

                        AllCars.Add(props.car, new SceneObject[3]);
                        AllWheels.Add(props.car, new SceneObject[3, 4]);
                        MakeNewCar(ref props, ref CarInstance);

                        AllCars[props.car][ActiveCounts[props.car]] = CarInstance;

                        // Same trigger box as in the other creation branch: 11.56 by 10 by 120,
                        // offset 5 up and 68 toward the front.
                        FrontTrigger ft = new FrontTrigger();
                        CarInstance.Components.Add(ft);
                        ft.Dimensions = new Vector3(11.56f, 10.0f, 120.0f);
                        ft.Offset = new Vector3(0.0f, 5.0f, -68.0f);
                    }

                    #endregion

                    // Used only to test which controller the car already carries. Its value is not
                    // used after these checks.
                    RaceDriverAbstractController newController = null;

                    // In Live games, pooled cars are driven by ghost input and receive positions.
                    // Otherwise they are driven by the AI controller, and the two branches mirror
                    // each other.
                    if (HDRGame.gameType == GameType.Live)
                    {
                        // A car that already has a GhostInputController was set up for Live play
                        // on an earlier call, so its controller, weapon and receiver stay as they
                        // are.
                        newController = CarInstance.Components.GetComponent<GhostInputController>();
                        if (newController == null)
                        {
                            newController = CarInstance.Components.GetComponent<GI_RaceDriverAIController>();
                            if (newController == null)
                            {
                                // Reached for a car with neither controller, which is a freshly
                                // built one, since MakeNewCar adds no weapon or controller. The
                                // weapon class comes from props.controller through
                                // AddWeaponComponent, not from the game type.
                                weapons = AddWeaponComponent(props, CarInstance);

                                // The weapon component is given the four wheels of this car's own
                                // pool slot. MakeNewCar stored them there, and this car's weapon
                                // was not yet told about them.
                                for (int i = 0; i < 4; i++)
                                {
                                    var wheel = AllWheels[props.car][ActiveCounts[props.car], i];
                                    weapons.AddWheel((BEPUBasicWheel)wheel);
                                }

                                CarInstance.Components.Add(new GhostInputController());
                                CarInstance.Components.Add(new PositionReceiverComponent());
                            }
                            else
                            {
                                // The car last served as an AI car. Its AI controller and AI
                                // weapon are removed before the ghost pieces are added, so it does
                                // not end up carrying both sets.
                                CarInstance.Components.Remove<GI_RaceDriverAIController>();
                                CarInstance.Components.Remove<AIWeaponComponent>();

                                weapons = AddWeaponComponent(props, CarInstance);

                                for (int i = 0; i < 4; i++)
                                {
                                    var wheel = AllWheels[props.car][ActiveCounts[props.car], i];
                                    weapons.AddWheel((BEPUBasicWheel)wheel);
                                }

                                CarInstance.Components.Add(new GhostInputController());
                                CarInstance.Components.Add(new PositionReceiverComponent());
                            }
                        }

                        // Card components follow the race style. Poker races need a ghost card,
                        // replacing an AI card left from earlier use; other styles strip whichever
                        // card the car carries.
                        GhostCardComponent ghostCard = CarInstance.Components.GetComponent<GhostCardComponent>();
                        switch (HDRGame.raceStyle)
                        {
                            case RaceStyle.Poker:
                                // An existing ghost card is kept, so a Poker car never gets a
                                // second one.
                                if (ghostCard == null)
                                {
                                    var aiCard = CarInstance.Components.GetComponent<AICardComponent>();
                                    if (aiCard == null)
                                    {
                                        CarInstance.Components.Add(new GhostCardComponent());
                                    }
                                    else
                                    {
                                        CarInstance.Components.Remove<AICardComponent>();
                                        CarInstance.Components.Add(new GhostCardComponent());
                                    }
                                }
                                break;
                            default:
                                // In non-Poker races, any leftover card of either kind is removed,
                                // leaving the car with no card component.
                                if (ghostCard == null)
                                {
                                    var aiCard = CarInstance.Components.GetComponent<AICardComponent>();
                                    if (aiCard != null)
                                    {
                                        CarInstance.Components.Remove<AICardComponent>();
                                    }
                                }
                                else
                                {
                                    CarInstance.Components.Remove<GhostCardComponent>();
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Offline branch. It mirrors the Live branch with the roles swapped: the
                        // AI controller is the wanted one and ghost parts are removed.
                        newController = CarInstance.Components.GetComponent<GI_RaceDriverAIController>();
                        if (newController == null)
                        {
                            newController = CarInstance.Components.GetComponent<GhostInputController>();
                            if (newController == null)
                            {
                                // A freshly built car gets its weapon, its wheels registered from
                                // its pool slot, and the AI controller. As above, the weapon class
                                // follows props.controller.
                                weapons = AddWeaponComponent(props, CarInstance);

                                for (int i = 0; i < 4; i++)
                                {
                                    var wheel = AllWheels[props.car][ActiveCounts[props.car], i];
                                    weapons.AddWheel((BEPUBasicWheel)wheel);
                                }

                                CarInstance.Components.Add(new GI_RaceDriverAIController());
                            }
                            else
                            {
                                // The car last served as a ghost in a Live game. Its ghost input,
                                // position receiver and ghost weapon are removed before the AI
                                // weapon and controller are added.
                                CarInstance.Components.Remove<GhostInputController>();
                                CarInstance.Components.Remove<PositionReceiverComponent>();
                                CarInstance.Components.Remove<GhostWeaponComponent>();

                                weapons = AddWeaponComponent(props, CarInstance);

                                for (int i = 0; i < 4; i++)
                                {
                                    var wheel = AllWheels[props.car][ActiveCounts[props.car], i];
                                    weapons.AddWheel((BEPUBasicWheel)wheel);
                                }

                                CarInstance.Components.Add(new GI_RaceDriverAIController());
                            }
                        }

                        // Offline Poker races need an AI card, replacing a ghost card if one is
                        // present. Other styles strip any card.
                        AICardComponent aiCard = CarInstance.Components.GetComponent<AICardComponent>();
                        switch (HDRGame.raceStyle)
                        {
                            case RaceStyle.Poker:
                                if (aiCard == null)
                                {
                                    var ghostCard = CarInstance.Components.GetComponent<GhostCardComponent>();
                                    if (ghostCard == null)
                                    {
                                        CarInstance.Components.Add(new AICardComponent());
                                    }
                                    else
                                    {
                                        CarInstance.Components.Remove<GhostCardComponent>();
                                        CarInstance.Components.Add(new AICardComponent());
                                    }
                                }
                                break;
                            default:
                                if (aiCard == null)
                                {
                                    var ghostCard = CarInstance.Components.GetComponent<GhostCardComponent>();
                                    if (ghostCard != null)
                                    {
                                        CarInstance.Components.Remove<GhostCardComponent>();
                                    }
                                }
                                else
                                {
                                    CarInstance.Components.Remove<AICardComponent>();
                                }
                                break;
                        }
                    }
                    
                    // The body and wheels are submitted on every request, including reuse of a
                    // pooled car.
                    Application.SunBurn.ObjectManager.Submit(CarInstance);

                    // The wheels come from the same slot as the body, so ActiveCounts must not
                    // have moved yet. That is why the increment follows this loop.
                    for (int i = 0; i < 4; i++)
                    {
                        var wheel = AllWheels[props.car][ActiveCounts[props.car], i];
                        Application.SunBurn.ObjectManager.Submit(wheel);
                    }

                    // Advances the pool cursor only after the car and its wheels are set up and
                    // submitted. For example, the second AI Enzo request uses slot 1 and leaves
                    // the count at 2.
                    ActiveCounts[props.car]++;
                    break;
                // Local player one: one car per type, no pool and no slot counter.
                case ControllerType.Player:
                    #region Management

                    if (PlayerCars.ContainsKey(props.car))
                    {
                        CarInstance = PlayerCars[props.car];
                    }
                    else
                    {
                        // Builds the car and fills PlayerWheels[props.car], which the submit loop
                        // below reads.
                        MakePlayerCar(ref props, ref CarInstance);

                        PlayerCars.Add(props.car, CarInstance);
                    }

                    #endregion

                    // Live games attach a position sender to the player's car, and offline games
                    // remove it. This lets a car reused between modes change its role.
                    PositionSenderComponent positionSender = CarInstance.Components.GetComponent<PositionSenderComponent>();
                    if (HDRGame.gameType == GameType.Live)
                    {
                        if (positionSender == null)
                        {
                            CarInstance.Components.Add(new PositionSenderComponent());
                        }
                    }
                    else
                    {
                        if (positionSender != null)
                        {
                            CarInstance.Components.Remove<PositionSenderComponent>();
                        }
                    }

                    // As for pooled cars, Poker needs a player card and any other race style
                    // removes it.
                    PlayerCardComponent playerCard = CarInstance.Components.GetComponent<PlayerCardComponent>();
                    switch (HDRGame.raceStyle)
                    {
                        case RaceStyle.Poker:
                            if (playerCard == null)
                            {
                                CarInstance.Components.Add(new PlayerCardComponent());
                            }
                            break;
                        default:
                            if (playerCard != null)
                            {
                                CarInstance.Components.Remove<PlayerCardComponent>();
                            }
                            break;
                    }

                    // The player's car and the four wheels MakePlayerCar recorded for this type
                    // are submitted on every request.
                    Application.SunBurn.ObjectManager.Submit(CarInstance);
                    foreach (var wheel in PlayerWheels[props.car])
                    {
                        Application.SunBurn.ObjectManager.Submit(wheel);
                    }
                    break;
                // The second player's car is built through PlayerWheels too, but its wheels are
                // kept in PlayerWheels2, so the first player's car of the same type keeps its own.
                // No position sender is attached for this player.
                case ControllerType.Player2:
                    #region Management

                    if (PlayerCars2.ContainsKey(props.car))
                    {
                        CarInstance = PlayerCars2[props.car];
                    }
                    else
                    {
                        // PlayerWheels must already hold an entry for this type, because it is
                        // read here before being swapped out. Restoring it after the build is what
                        // keeps player one's wheel array intact.
                        SceneObject[] wheels = PlayerWheels[props.car];
                        PlayerWheels[props.car] = new SceneObject[4];
                        MakePlayerCar(ref props, ref CarInstance);
                        // PlayerWheels2.Add would throw on a duplicate key. This branch only runs
                        // when PlayerCars2 has no car for the type, and both dictionaries are
                        // filled together.
                        PlayerWheels2.Add(props.car, PlayerWheels[props.car]);
                        PlayerWheels[props.car] = wheels;

                        PlayerCars2.Add(props.car, CarInstance);
                    }

                    #endregion

                    // Player two's card follows the same Poker rule as player one's.
                    PlayerCardComponent playerCard2 = CarInstance.Components.GetComponent<PlayerCardComponent>();
                    switch (HDRGame.raceStyle)
                    {
                        case RaceStyle.Poker:
                            if (playerCard2 == null)
                            {
                                CarInstance.Components.Add(new PlayerCardComponent());
                            }
                            break;
                        default:
                            if (playerCard2 != null)
                            {
                                CarInstance.Components.Remove<PlayerCardComponent>();
                            }
                            break;
                    }

                    // Submits player two's body and the wheels kept in PlayerWheels2, not player
                    // one's.
                    Application.SunBurn.ObjectManager.Submit(CarInstance);
                    foreach (var wheel in PlayerWheels2[props.car])
                    {
                        Application.SunBurn.ObjectManager.Submit(wheel);
                    }
                    break;
            }

            // Null when the controller matched no case. Otherwise it is a car already submitted to
            // the scene.
            return CarInstance;
        }

        /// <summary>
        /// Builds a new player car for props.car from a fresh clone of the model's prefab and
        /// returns it through ret. The body is entity 0 of the cloned group and the remaining
        /// entities are wheels. Each wheel is attached to the BEPU vehicle, positioned by name,
        /// softened, registered with the weapon and stored in PlayerWheels[props.car] at its entity
        /// index minus one. Every player car also gets player control, speedometer, engine sound
        /// and brake light components.
        /// </summary>
        static void MakePlayerCar(ref CarProperties props, ref SceneObject ret)
        {
            WeaponComponent weapons = null;
            BEPUBox box;
            BEPUVehicle vehicle;

            switch (props.car)
            {
                case CarType.Enzo:
                    // Each call clones the Enzo prototype, so the tuning below applies to the new
                    // car only.
                    var enzoGroup = EnzoInstance();
                    ret = (SceneObject)enzoGroup.Entities[0];
                    // The weapon component is added before the wheel loop because each wheel is
                    // registered with it inside the loop.
                    weapons = AddWeaponComponent(props, ret);
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    // Makes the body's box collider the physics body of the vehicle, so the mass
                    // and offset changes below affect how the car drives.
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    // Lowers the centre of mass by 0.15, below the box's own centre.
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.15f, 0.0f);
                    // Subtracting (-0.1, -0.17, 0.65) moves the box by +0.1 in X, +0.17 in Y and
                    // -0.65 in Z. For example, an offset of (0, 0, 0) becomes (0.1, 0.17, -0.65).
                    box.Offset -= new Vector3(-0.1f, -0.17f, 0.65f);
                    // Scales the prefab mass, so a mass of 1000 becomes 1375.
                    box.Mass *= 1.375f;

                    // Index 0 is the body, so wheels start at 1. The write to PlayerWheels at i -
                    // 1 means the group must hold at most four wheels.
                    for (int i = 1; i < enzoGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)enzoGroup.Entities[i];
                        // Only Enzo wheels are moved to 2 units up before being attached. The
                        // other models keep their prefab placement.
                        wheel.World = Matrix.CreateTranslation(0.0f, 2.0f, 0.0f);

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        // Attachment points are chosen by the wheel's prefab name. A wheel with
                        // any other name keeps the attachment point from the prefab. Left and
                        // right X values differ, so one side is not a mirror of the other.
                        if (wheel.Name == "FL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.47f, -0.85f, -3.1f);
                        }
                        else if (wheel.Name == "FR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.75f, -0.85f, -3.1f);
                        }
                        else if (wheel.Name == "RL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.47f, -0.85f, 2.32f);
                        }
                        else if (wheel.Name == "RR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.75f, -0.85f, 2.32f);
                        }

                        // Applied once per fresh clone: a grip of 1.0 becomes 0.8 and a damping of
                        // 10 becomes 12.
                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        weapons.AddWheel(wheel);
                        // Wheel i of the group lands in slot i - 1, so entities 1 to 4 fill
                        // PlayerWheels slots 0 to 3.
                        PlayerWheels[props.car][(i - 1)] = wheel;
                    }
                    break;
                case CarType.Atilog:
                    var atilogGroup = AtilogInstance();
                    ret = (SceneObject)atilogGroup.Entities[0];
                    weapons = AddWeaponComponent(props, ret);
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    // Raises the car's CarTrigger by 1.3. Enzo is the only model where this offset
                    // is not set.
                    ret.Components.GetComponent<CarTrigger>(true).Offset = new Vector3(0.0f, 1.3f, 0.0f);
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.15f, 0.0f);
                    // Mass is scaled by 1.298, so 1000 becomes 1298. Unlike Enzo, Atilog's box
                    // offset is left unchanged.
                    box.Mass *= 1.298f;

                    for (int i = 1; i < atilogGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)atilogGroup.Entities[i];

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        // Atilog's wheels are named with an A suffix. Its front axle sits at Z
                        // -2.8 and its rear axle at Z 2.82.
                        if (wheel.Name == "FLA")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.55f, -0.9f, -2.8f);
                        }
                        else if (wheel.Name == "FRA")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.64f, -0.9f, -2.8f);
                        }
                        else if (wheel.Name == "RLA")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.55f, -0.9f, 2.82f);
                        }
                        else if (wheel.Name == "RRA")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.64f, -0.9f, 2.82f);
                        }

                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        weapons.AddWheel(wheel);
                        PlayerWheels[props.car][(i - 1)] = wheel;
                    }
                    break;
                case CarType.Liga:
                    var ligaGroup = LigaInstance();
                    ret = (SceneObject)ligaGroup.Entities[0];
                    weapons = AddWeaponComponent(props, ret);
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    // Liga gets the same trigger offset, centre of mass shift and mass factor as
                    // Atilog. Only the wheel names and attachment points differ.
                    ret.Components.GetComponent<CarTrigger>(true).Offset = new Vector3(0.0f, 1.3f, 0.0f);
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.15f, 0.0f);
                    box.Mass *= 1.298f;

                    for (int i = 1; i < ligaGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)ligaGroup.Entities[i];

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        // Liga's wheels use an L suffix. The axles are at Z -2.25 and 2.90.
                        if (wheel.Name == "FLL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.58f, -0.91f, -2.25f);
                        }
                        else if (wheel.Name == "FRL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.66f, -0.91f, -2.25f);
                        }
                        else if (wheel.Name == "RLL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.58f, -0.91f, 2.90f);
                        }
                        else if (wheel.Name == "RRL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.66f, -0.91f, 2.90f);
                        }

                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        weapons.AddWheel(wheel);
                        PlayerWheels[props.car][(i - 1)] = wheel;
                    }
                    break;
                case CarType.Mumati:
                    var mumatiGroup = MumatiInstance();
                    ret = (SceneObject)mumatiGroup.Entities[0];
                    weapons = AddWeaponComponent(props, ret);
                    // For Mumati the trigger offset is set before the vehicle is looked up.
                    // Neither step depends on the other.
                    ret.Components.GetComponent<CarTrigger>(true).Offset = new Vector3(0.0f, 1.3f, 0.0f);
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.15f, 0.0f);
                    box.Mass *= 1.298f;

                    for (int i = 1; i < mumatiGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)mumatiGroup.Entities[i];

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        // Mumati's wheels use an M suffix. The rear wheels sit at Y -0.88,
                        // slightly higher than the front ones at -0.9, and the rear track is wider
                        // on the right.
                        if (wheel.Name == "FLM")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.5f, -0.9f, -2.75f);
                        }
                        else if (wheel.Name == "FRM")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.5f, -0.9f, -2.75f);
                        }
                        else if (wheel.Name == "RLM")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.6f, -0.88f, 2.65f);
                        }
                        else if (wheel.Name == "RRM")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.68f, -0.88f, 2.65f);
                        }

                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        weapons.AddWheel(wheel);
                        PlayerWheels[props.car][(i - 1)] = wheel;
                    }
                    break;
                case CarType.Pakas:
                    var pakasGroup = PakasInstance();
                    ret = (SceneObject)pakasGroup.Entities[0];
                    weapons = AddWeaponComponent(props, ret);
                    ret.Components.GetComponent<CarTrigger>(true).Offset = new Vector3(0.0f, 1.3f, 0.0f);
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    // Pakas lowers its centre of mass by 0.18 instead of the 0.15 used by the
                    // other models.
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.18f, 0.0f);
                    box.Mass *= 1.298f;

                    for (int i = 1; i < pakasGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)pakasGroup.Entities[i];

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        // Pakas reuses the same wheel names as Enzo but has its own attachment
                        // points, all at Y -1.06.
                        if (wheel.Name == "FL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.4f, -1.06f, -2.4f);
                        }
                        else if (wheel.Name == "FR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.45f, -1.06f, -2.4f);
                        }
                        else if (wheel.Name == "RL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.5f, -1.06f, 2.45f);
                        }
                        else if (wheel.Name == "RR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.55f, -1.06f, 2.45f);
                        }

                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        weapons.AddWheel(wheel);
                        PlayerWheels[props.car][(i - 1)] = wheel;
                    }
                    break;
                case CarType.Paralo:
                    var paraloGroup = ParaloInstance();
                    ret = (SceneObject)paraloGroup.Entities[0];
                    weapons = AddWeaponComponent(props, ret);
                    ret.Components.GetComponent<CarTrigger>(true).Offset = new Vector3(0.0f, 1.3f, 0.0f);
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.15f, 0.0f);
                    box.Mass *= 1.298f;

                    for (int i = 1; i < paraloGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)paraloGroup.Entities[i];

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        // Paralo also uses the plain FL/FR/RL/RR names, with all four wheels at Y
                        // -0.87 and axles at Z -2.25 and 2.75.
                        if (wheel.Name == "FL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.52f, -0.87f, -2.25f);
                        }
                        else if (wheel.Name == "FR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.56f, -0.87f, -2.25f);
                        }
                        else if (wheel.Name == "RL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.55f, -0.87f, 2.75f);
                        }
                        else if (wheel.Name == "RR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.6f, -0.87f, 2.75f);
                        }

                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        weapons.AddWheel(wheel);
                        PlayerWheels[props.car][(i - 1)] = wheel;
                    }
                    break;
            }

            // These four components are added to every player car after the per-model setup.
            ret.Components.Add(new PlayerControl());
            ret.Components.Add(new SpeedometerComponent());
            ret.Components.Add(new EngineSoundComponent());
            ret.Components.Add(new BrakeLightComponent());
        }

        /// <summary>
        /// Builds a new pooled AI or ghost car for props.car. The body and wheel tuning matches
        /// MakePlayerCar, but no weapon or driver component is added; GetCar adds those afterwards
        /// based on the game type. The wheels go into AllWheels at slot ActiveCounts[props.car], so
        /// the caller must have created the pool arrays and must not advance the count until the
        /// wheels are used. The car also gets a front trigger, engine sound and brake lights.
        /// </summary>
        static void MakeNewCar(ref CarProperties props, ref SceneObject ret)
        {
            switch (props.car)
            {
                case CarType.Enzo:
                    var enzoGroup = EnzoInstance();
                    ret = (SceneObject)enzoGroup.Entities[0];
                    // The vehicle and box are declared here and reused by the later cases. C#
                    // scopes them to the whole switch block.
                    BEPUVehicle vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    BEPUBox box;
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.15f, 0.0f);
                    // Same Enzo box shift as for player cars: an offset of (0, 0, 0) becomes (0.1,
                    // 0.17, -0.65).
                    box.Offset -= new Vector3(-0.1f, -0.17f, 0.65f);
                    box.Mass *= 1.375f;

                    for (int i = 1; i < enzoGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)enzoGroup.Entities[i];
                        // As in MakePlayerCar, only Enzo wheels are moved to 2 units up before
                        // being attached.
                        wheel.World = Matrix.CreateTranslation(0.0f, 2.0f, 0.0f);

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        if (wheel.Name == "FL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.47f, -0.85f, -3.1f);
                        }
                        else if (wheel.Name == "FR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.75f, -0.85f, -3.1f);
                        }
                        else if (wheel.Name == "RL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.47f, -0.85f, 2.32f);
                        }
                        else if (wheel.Name == "RR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.75f, -0.85f, 2.32f);
                        }

                        // Same softening as player cars: grip becomes 80% and damping 120% of the
                        // prefab values.
                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        // Stores the wheel in the grid row for the current pool slot. GetCar reads
                        // this row to register wheels with the weapon and to submit them.
                        AllWheels[props.car][ActiveCounts[props.car], (i - 1)] = wheel;
                    }
                    break;
                case CarType.Atilog:
                    var atilogGroup = AtilogInstance();
                    ret = (SceneObject)atilogGroup.Entities[0];
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    // Same CarTrigger raise of 1.3 that MakePlayerCar gives Atilog.
                    ret.Components.GetComponent<CarTrigger>(true).Offset = new Vector3(0.0f, 1.3f, 0.0f);
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.15f, 0.0f);
                    box.Mass *= 1.298f;

                    for (int i = 1; i < atilogGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)atilogGroup.Entities[i];

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        if (wheel.Name == "FLA")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.55f, -0.9f, -2.8f);
                        }
                        else if (wheel.Name == "FRA")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.64f, -0.9f, -2.8f);
                        }
                        else if (wheel.Name == "RLA")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.55f, -0.9f, 2.82f);
                        }
                        else if (wheel.Name == "RRA")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.64f, -0.9f, 2.82f);
                        }

                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        // Uses the same slot index as the body. For example, with ActiveCounts at
                        // 2, the wheels fill AllWheels[Atilog][2, 0..3].
                        AllWheels[props.car][ActiveCounts[props.car], (i - 1)] = wheel;
                    }
                    break;
                case CarType.Liga:
                    var ligaGroup = LigaInstance();
                    ret = (SceneObject)ligaGroup.Entities[0];
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    ret.Components.GetComponent<CarTrigger>(true).Offset = new Vector3(0.0f, 1.3f, 0.0f);
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.15f, 0.0f);
                    box.Mass *= 1.298f;

                    for (int i = 1; i < ligaGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)ligaGroup.Entities[i];

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        if (wheel.Name == "FLL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.58f, -0.91f, -2.25f);
                        }
                        else if (wheel.Name == "FRL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.66f, -0.91f, -2.25f);
                        }
                        else if (wheel.Name == "RLL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.58f, -0.91f, 2.90f);
                        }
                        else if (wheel.Name == "RRL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.66f, -0.91f, 2.90f);
                        }

                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        AllWheels[props.car][ActiveCounts[props.car], (i - 1)] = wheel;
                    }
                    break;
                case CarType.Mumati:
                    var mumatiGroup = MumatiInstance();
                    ret = (SceneObject)mumatiGroup.Entities[0];
                    ret.Components.GetComponent<CarTrigger>(true).Offset = new Vector3(0.0f, 1.3f, 0.0f);
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.15f, 0.0f);
                    box.Mass *= 1.298f;

                    for (int i = 1; i < mumatiGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)mumatiGroup.Entities[i];

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        if (wheel.Name == "FLM")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.5f, -0.9f, -2.75f);
                        }
                        else if (wheel.Name == "FRM")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.5f, -0.9f, -2.75f);
                        }
                        else if (wheel.Name == "RLM")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.6f, -0.88f, 2.65f);
                        }
                        else if (wheel.Name == "RRM")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.68f, -0.88f, 2.65f);
                        }

                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        AllWheels[props.car][ActiveCounts[props.car], (i - 1)] = wheel;
                    }
                    break;
                case CarType.Pakas:
                    var pakasGroup = PakasInstance();
                    ret = (SceneObject)pakasGroup.Entities[0];
                    ret.Components.GetComponent<CarTrigger>(true).Offset = new Vector3(0.0f, 1.3f, 0.0f);
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    // Pakas again uses the lower 0.18 centre of mass drop.
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.18f, 0.0f);
                    box.Mass *= 1.298f;

                    for (int i = 1; i < pakasGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)pakasGroup.Entities[i];

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        if (wheel.Name == "FL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.4f, -1.06f, -2.4f);
                        }
                        else if (wheel.Name == "FR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.45f, -1.06f, -2.4f);
                        }
                        else if (wheel.Name == "RL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.5f, -1.06f, 2.45f);
                        }
                        else if (wheel.Name == "RR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.55f, -1.06f, 2.45f);
                        }

                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        AllWheels[props.car][ActiveCounts[props.car], (i - 1)] = wheel;
                    }
                    break;
                case CarType.Paralo:
                    var paraloGroup = ParaloInstance();
                    ret = (SceneObject)paraloGroup.Entities[0];
                    ret.Components.GetComponent<CarTrigger>(true).Offset = new Vector3(0.0f, 1.3f, 0.0f);
                    vehicle = ret.Components.GetComponent<BEPUVehicle>(true);
                    vehicle.VehicleBodyPhysicsComponent = box = ret.Components.GetComponent<BEPUBox>(true);
                    box.CenterOfMassOffset += new Vector3(0.0f, -0.15f, 0.0f);
                    box.Mass *= 1.298f;

                    for (int i = 1; i < paraloGroup.Entities.Count; i++)
                    {
                        BEPUBasicWheel wheel = (BEPUBasicWheel)paraloGroup.Entities[i];

                        vehicle.AddWheel(wheel);
                        wheel.Components.Add(new TireScreechParticleComponent());

                        if (wheel.Name == "FL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.52f, -0.87f, -2.25f);
                        }
                        else if (wheel.Name == "FR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.56f, -0.87f, -2.25f);
                        }
                        else if (wheel.Name == "RL")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(-1.55f, -0.87f, 2.75f);
                        }
                        else if (wheel.Name == "RR")
                        {
                            wheel.LocalAttachmentPoint = new Vector3(1.6f, -0.87f, 2.75f);
                        }

                        wheel.GripFriction *= 0.80f;
                        wheel.SuspensionDamping *= 1.2f;

                        AllWheels[props.car][ActiveCounts[props.car], (i - 1)] = wheel;
                    }
                    break;
            }
            // Every car built here gets the same front trigger box, 11.56 by 10 by 120, offset 5
            // up and 68 toward the front wheels.
            FrontTrigger ft = new FrontTrigger();
            ret.Components.Add(ft);
            ft.Dimensions = new Vector3(11.56f, 10.0f, 120.0f);
            ft.Offset = new Vector3(0.0f, 5.0f, -68.0f);
            // Pooled cars get engine sound and brake lights but no PlayerControl or speedometer;
            // those are added only to player cars.
            ret.Components.Add(new EngineSoundComponent());
            ret.Components.Add(new BrakeLightComponent());
        }

        /// <summary>
        /// Loads the Shield prefab once, keeps the created object as a prototype, and returns a new
        /// clone on every call, including the first.
        /// </summary>
        public static SceneObject ShieldInstance()
        {
            if (CarFactory.Shield == null)
            {
                var obj = HDRGame.ContentRepository.LoadPrefab("Shield");
                CarFactory.Shield = (SceneObject)obj.CreateObject();
                return (SceneObject)(Shield.Clone());
            }
            return (SceneObject)(Shield.Clone());
        }

        /// <summary>
        /// Loads the Absorb prefab once, as for Shield. Its UpdateType is set to Automatic on the
        /// prototype before the first clone is made, and each call returns a clone.
        /// </summary>
        public static SceneObject AbsorbInstance()
        {
            if (CarFactory.Absorb == null)
            {
                var obj = HDRGame.ContentRepository.LoadPrefab("Absorb");
                CarFactory.Absorb = (SceneObject)obj.CreateObject();
                CarFactory.Absorb.UpdateType = UpdateType.Automatic;
                return (SceneObject)(Absorb.Clone());
            }
            return (SceneObject)(Absorb.Clone());
        }

        /// <summary>
        /// Returns the single Sira body, building it on the first call. The first call clones
        /// nothing; the prefab's body and four wheels are wired into a BEPU vehicle and its
        /// controller is replaced. Each call then either submits the body and wheels to the scene
        /// and starts the timer, or, if they are already in the scene, only resets the timer. The
        /// same object is returned every time, so at most one Sira exists.
        /// </summary>
        public static SceneObject SiraInstance()
        {
            if (CarFactory.Sira == null)
            {
                // The array has four slots, so the Sira prefab must hold a body and no more than
                // four wheels.
                CarFactory.sirawheels = new BEPUBasicWheel[4];
                var obj = HDRGame.ContentRepository.LoadPrefab("Sira");
                CarFactory.Sira = (SceneEntityGroup)obj.CreateObject();
                // Entity 0 of the loaded group is used directly as the body, without cloning.
                sirabody = (SceneObject)Sira.Entities[0];
                BEPUVehicle vehicle = sirabody.Components.GetComponent<BEPUVehicle>(true);
                vehicle.VehicleBodyPhysicsComponent = sirabody.Components.GetComponent<BEPUBox>(true);

                // Attaches each wheel to the vehicle, places it by name and softens it. Unlike the
                // race cars, no tire screech component or weapon is added.
                for (int i = 1; i < Sira.Entities.Count; i++)
                {
                    sirawheels[(i - 1)] = (BEPUBasicWheel)Sira.Entities[i];
                    vehicle.AddWheel(sirawheels[(i - 1)]);

                    // Sira's wheels use an S suffix. Its axles are at Z -1.38 and 1.51, closer
                    // together than on the race cars.
                    if (sirawheels[(i - 1)].Name == "FLS")
                    {
                        sirawheels[(i - 1)].LocalAttachmentPoint = new Vector3(-1.05f, -0.89f, -1.38f);
                    }
                    else if (sirawheels[(i - 1)].Name == "FRS")
                    {
                        sirawheels[(i - 1)].LocalAttachmentPoint = new Vector3(1.09f, -0.89f, -1.38f);
                    }
                    else if (sirawheels[(i - 1)].Name == "RLS")
                    {
                        sirawheels[(i - 1)].LocalAttachmentPoint = new Vector3(-1.08f, -0.89f, 1.51f);
                    }
                    else if (sirawheels[(i - 1)].Name == "RRS")
                    {
                        sirawheels[(i - 1)].LocalAttachmentPoint = new Vector3(1.03f, -0.89f, 1.51f);
                    }

                    // Same 80% grip and 120% damping scaling as the race cars, applied once when
                    // the Sira is first built.
                    sirawheels[(i - 1)].GripFriction *= 0.80f;
                    sirawheels[(i - 1)].SuspensionDamping *= 1.2f;
                }

                // Swaps the generic CarController for the Sira-specific controllers. This happens
                // only on the first build, so later calls find them already in place.
                sirabody.Components.Remove<CarController>();
                sirabody.Components.Add(new SiraCarController());
                sirabody.Components.Add(new SiraController());
            }

            // Submits only when not already active, so repeated calls never add the same objects
            // to the scene twice.
            if (!isSiraActive)
            {
                Application.SunBurn.ObjectManager.Submit(sirabody);
                for (int i = 0; i < 4; i++)
                {
                    Application.SunBurn.ObjectManager.Submit(sirawheels[i]);
                }
                // Starts the Sira's timer at 15000 and marks it active, so the next call takes the
                // refresh branch.
                sirabody.Components.GetComponent<SiraController>(true).timer = 15000.0f;
                isSiraActive = true;
            }
            else
            {
                // A call while the Sira is active only sets the timer back to 15000, without
                // resubmitting.
                sirabody.Components.GetComponent<SiraController>(true).timer = 15000.0f;
            }

            return CarFactory.sirabody;
        }

        /// <summary>
        /// Takes the Sira body and its four wheels out of the object manager and clears the active
        /// flag. Nothing is destroyed, so the next SiraInstance call resubmits the same objects.
        /// Calling it while inactive does nothing.
        /// </summary>
        public static void RemoveSira()
        {
            if (isSiraActive)
            {
                Application.SunBurn.ObjectManager.Remove(sirabody);
                for (int i = 0; i < 4; i++)
                {
                    Application.SunBurn.ObjectManager.Remove(sirawheels[i]);
                }
                isSiraActive = false;
            }
        }

        /// <summary>
        /// Loads the Enzo prefab on the first call and keeps it as the prototype. Each call,
        /// including the first, returns a new clone, which MakePlayerCar and MakeNewCar then tune.
        /// </summary>
        public static ISceneEntityGroup EnzoInstance()
        {
            if (CarFactory.Enzo == null)
            {
                var obj = HDRGame.ContentRepository.LoadPrefab("Enzo");
                CarFactory.Enzo = (SceneEntityGroup)obj.CreateObject();
                return Enzo.Clone();
            }
            return Enzo.Clone();
        }

        /// <summary>
        /// Same lazy prototype and clone pattern as EnzoInstance, for Atilog.
        /// </summary>
        public static ISceneEntityGroup AtilogInstance()
        {
            if (CarFactory.Atilog == null)
            {
                var obj = HDRGame.ContentRepository.LoadPrefab("Atilog");
                CarFactory.Atilog = (SceneEntityGroup)obj.CreateObject();
                return Atilog.Clone();
            }
            return Atilog.Clone();
        }

        /// <summary>
        /// Same lazy prototype and clone pattern, for Liga.
        /// </summary>
        public static ISceneEntityGroup LigaInstance()
        {
            if (CarFactory.Liga == null)
            {
                var obj = HDRGame.ContentRepository.LoadPrefab("Liga");
                CarFactory.Liga = (SceneEntityGroup)obj.CreateObject();
                return Liga.Clone();
            }
            return Liga.Clone();
        }

        /// <summary>
        /// Same lazy prototype and clone pattern, for Mumati.
        /// </summary>
        public static ISceneEntityGroup MumatiInstance()
        {
            if (CarFactory.Mumati == null)
            {
                var obj = HDRGame.ContentRepository.LoadPrefab("Mumati");
                CarFactory.Mumati = (SceneEntityGroup)obj.CreateObject();
                return Mumati.Clone();
            }
            return Mumati.Clone();
        }

        /// <summary>
        /// Same lazy prototype and clone pattern, for Pakas.
        /// </summary>
        public static ISceneEntityGroup PakasInstance()
        {
            if (CarFactory.Pakas == null)
            {
                var obj = HDRGame.ContentRepository.LoadPrefab("Pakas");
                CarFactory.Pakas = (SceneEntityGroup)obj.CreateObject();
                return Pakas.Clone();
            }
            return Pakas.Clone();
        }

        /// <summary>
        /// Same lazy prototype and clone pattern, for Paralo.
        /// </summary>
        public static ISceneEntityGroup ParaloInstance()
        {
            if (CarFactory.Paralo == null)
            {
                var obj = HDRGame.ContentRepository.LoadPrefab("Paralo");
                CarFactory.Paralo = (SceneEntityGroup)obj.CreateObject();
                return Paralo.Clone();
            }
            return Paralo.Clone();
        }

        /// <summary>
        /// Public entry point. It passes props straight to GetCar, so its behavior, including reuse
        /// of pooled and player cars and submission to the scene, is exactly GetCar's.
        /// </summary>
        public static SceneObject Get(CarProperties props)
        {
            return GetCar(props);
        }

        /// <summary>
        /// Adds and returns a weapon component whose class is chosen from props.controller alone:
        /// AI, a player (either one) or Ghost. Callers call AddWheel on the result right away, so
        /// props.controller must be one of these four values when this is used.
        /// </summary>
        static WeaponComponent AddWeaponComponent(CarProperties props, SceneObject body)
        {
            if (props.controller == ControllerType.AI)
            {
                AIWeaponComponent weapons = new AIWeaponComponent();
                body.Components.Add(weapons);
                return weapons;
            }
            else if (props.controller == ControllerType.Player || props.controller == ControllerType.Player2)
            {
                PlayerWeaponComponent weapons = new PlayerWeaponComponent();
                body.Components.Add(weapons);
                return weapons;
            }
            else if (props.controller == ControllerType.Ghost)
            {
                GhostWeaponComponent weapons = new GhostWeaponComponent();
                body.Components.Add(weapons);
                return weapons;
            }

            // Reached only for a controller value other than the four handled above, and no
            // component is added in that case.
            return null;
        }

        #endregion
    }
}

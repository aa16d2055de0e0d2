/*
 * Runs a vehicle's power-up weapon through a small state machine. A weapon is picked or captured
 * into Ready, ActivateWeapon spawns its effect and moves it to Active, and UpdateWeapons, driven
 * from OnUpdate, counts elapsed milliseconds until that weapon's limit passes and then returns to
 * None. The Horsepower power-up scales the motors of the wheels registered through AddWheel and
 * divides them back on expiry, so boost and restore stay paired. Submission to the manager
 * resolves the track manager, the driving controller and, in Live games, the network manager that
 * each activation reports to. GhostWeaponComponent replays weapons received from the network,
 * seeding the timer with how long the effect has already run.
 */
using System;
using System.Collections.Generic;
using Indiefreaks.AceOnSteroids;
using BEPUVehiclePlugin;

using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Components;

using GTAttack.Core;

using Microsoft.Xna.Framework;

using HDRExample.LiveSessions.Live;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// ActivateWeapon is protected, so firing is left to subclasses; this class spawns effects,
    /// times them and undoes the Horsepower boost.
    /// </summary>
    public abstract class WeaponComponent : BaseComponent<ISceneEntity>
    {
        /// <summary>
        /// Left unchanged when the state returns to None; WeaponAdded, AbsorbWeapon and SetWeapon
        /// overwrite it.
        /// </summary>
        protected Weapons CurrentWeapon = Weapons.Cannon;
        /// <summary>
        /// WeaponAdded and AbsorbWeapon set Ready, ActivateWeapon and SetWeapon set Active, and
        /// UpdateWeapons returns an Active weapon to None once its time is up.
        /// </summary>
        protected WeaponState CurrentWeaponState = WeaponState.None;
        /// <summary>
        /// Milliseconds the Active weapon has run, reset to 0 on every expiry. It is set to 10000
        /// before a forced UpdateWeapons call so that any Active effect expires at once.
        /// </summary>
        protected float activetimer;
        protected List<BEPUWheel> wheels;
        protected TrackManager trackmanager;
        /// <summary>
        /// Supplies TrackManagerID, which looks up the competitor whose game manager ID each
        /// spawned effect is created with.
        /// </summary>
        protected RaceDriverAbstractController controller;
        /// <summary>
        /// Null outside Live games; each activation reports to it only when it is set.
        /// </summary>
        protected HDRExample.LiveSessions.Live.GamePlayNetworkManager networkcomponent;
        /// <summary>
        /// Default constructor.
        /// </summary>
        public WeaponComponent()
        {
            // Four is only the initial capacity; AddWheel can add more.
            wheels = new List<BEPUWheel>(4);
        }

        /// <summary>
        /// Advances the base component first, then the active weapon's timer, on every frame.
        /// </summary>
        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            UpdateWeapons(gametime);

        }

        /// <summary>
        /// Stores a captured weapon as the next one to fire. It replaces whatever was held and
        /// restarts the timer; a power-up still active is ended first, as on removal, so a
        /// horsepower boost gives its wheel forces back.
        /// </summary>
        public virtual void AbsorbWeapon(Weapons weapontype)
        {   
            // 10000 exceeds every limit in UpdateWeapons (1000, 5000 and 6000 ms), and a new
            // GameTime adds 0 ms. An Active weapon therefore ends here and a boost is divided
            // back, while a weapon that is not Active is left as it is.
            activetimer = 10000;
            UpdateWeapons(new GameTime());
            CurrentWeaponState = WeaponState.Ready;
            CurrentWeapon = weapontype;
            // UpdateWeapons resets the timer only when it expires something, so it is cleared here
            // for the new Ready weapon.
            activetimer = 0;
        }
#region Events
        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            // ActivateWeapon dereferences the track manager for every weapon except Horsepower, so
            // firing those requires the component to have been submitted.
            trackmanager = Application.SunBurn.GetManager<TrackManager>(true);
            // Only Live games fetch the network manager; elsewhere it stays null and the
            // RegisterWeapon calls are skipped.
            if (HDRGame.gameType == Indiefreaks.AceOnSteroids.GameType.Live)
            {
                networkcomponent = Application.SunBurn.GetManager<HDRExample.LiveSessions.Live.GamePlayNetworkManager>(true);
            }
            // The controller lookup falls back in order: AI driver, then local player, then
            // network ghost input. The last lookup passes true where the first two pass false.
            controller = ParentObject.Components.GetComponent<GI_RaceDriverAIController>(false);
            if (controller == null)
                controller = ParentObject.Components.GetComponent<PlayerControl>(false);
            if (controller == null)
                controller = ParentObject.Components.GetComponent<GhostInputController>(true);
            // Submission starts empty-handed with a cleared timer.
            activetimer = 0;
            CurrentWeaponState = WeaponState.None;

        }
         public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            trackmanager = null;
            networkcomponent = null;
            // Forces any Active effect to expire, as in AbsorbWeapon, so a Horsepower boost is
            // taken off the wheels before the component leaves. UpdateWeapons uses neither
            // manager, so nulling them first does not affect it.
            activetimer = 10000;
            UpdateWeapons(new GameTime());
            CurrentWeaponState = WeaponState.None;

        }
#endregion

        /// <summary>
        /// Does nothing unless the state is Active. Each call adds the frame's elapsed milliseconds
        /// and ends the effect once its group's limit is passed, resetting the timer and returning
        /// to None.
        /// </summary>
        protected void UpdateWeapons(GameTime time)
        {
            if (CurrentWeaponState == WeaponState.Active)
            {
                // Adds the Milliseconds component of the elapsed span, for example 16 for a 16 ms
                // frame.
                activetimer += time.ElapsedGameTime.Milliseconds;
                switch (CurrentWeapon)
                {
                    case Weapons.Cannon:
                    case Weapons.Mine:
                    case Weapons.ResetLap:
                    case Weapons.PaceCar:
                    case Weapons.InvertControls:
                    case Weapons.InvertView:
                        // Mine and PaceCar return to None on the very next update, whatever the
                        // timer says. Cannon, ResetLap, InvertControls and InvertView wait until
                        // more than 1000 ms have accumulated.
                        if (CurrentWeapon != Weapons.Mine && CurrentWeapon != Weapons.PaceCar)
                        {
                            if (activetimer > 1000)
                            {
                                activetimer = 0;
                                CurrentWeaponState = WeaponState.None;
                            }
                        }
                        else
                        {
                            CurrentWeaponState = WeaponState.None;
                            activetimer = 0;
                        }
                        break;
                    case Weapons.Shield:
                    case Weapons.Absorb:
                        // Shield and Absorb stay Active until more than 5000 ms have passed; for
                        // example, 313 frames of 16 ms reach 5008.
                        if (activetimer > 5000)
                        {
                            activetimer = 0;
                            CurrentWeaponState = WeaponState.None;
                        }
                        break;
                    // Horsepower and any weapon value not listed above share the 6000 ms limit and
                    // the wheel restore.
                    case Weapons.Horsepower:
                    default:
                        if (activetimer > 6000)
                        {
                            for (int i = 0; i < wheels.Count; i++)
                            {
                                // Undoes ActivateWeapon's boost exactly: a force of 100 became
                                // 5000 and returns to 100, and a grip of 1.5 became 3 and returns
                                // to 1.5.
                                wheels[i].Wheel.DrivingMotor.MaximumForwardForce /= 50;
                                wheels[i].Wheel.DrivingMotor.GripFriction /= 2;
                            }
                            activetimer = 0;
                            CurrentWeaponState = WeaponState.None;
                        }
                        break;
                }
            }

        }

    /// <summary>
    /// The boost and its undo each walk the list as it is at that moment, so the list has to stay
    /// the same while a boost is active for the two to match.
    /// </summary>
    public void AddWheel(BEPUWheel wheel)
        {
            wheels.Add(wheel);
        }

    /// <summary>
    /// Picks a random weapon only when empty-handed; a Ready or Active weapon is kept.
    /// </summary>
    public virtual void WeaponAdded()
    {
        if (CurrentWeaponState == WeaponState.None)
        {
            Random rand = new Random();
            // rand.Next(9) yields 0 to 8, which is cast straight to Weapons, so the pick covers
            // the enum's underlying values 0 through 8.
            CurrentWeapon = (Weapons)(rand.Next(9));
            CurrentWeaponState = WeaponState.Ready;
        }
    }

    /// <summary>
    /// Spawns the effect for CurrentWeapon, places it relative to the vehicle and submits it to
    /// SunBurn's object manager. In Live games it also reports the weapon with the effect's world
    /// matrix. It then marks the weapon Active so that UpdateWeapons times it.
    /// </summary>
    protected virtual void ActivateWeapon()
    {
        switch (CurrentWeapon)
        {
            case Weapons.Horsepower:
                for (int i = 0; i < wheels.Count; i++)
                {
                    // Multiplies the forward force by fifty and the grip by two on every
                    // registered wheel; UpdateWeapons reverts this after 6000 ms.
                    wheels[i].Wheel.DrivingMotor.MaximumForwardForce *= 50;
                    wheels[i].Wheel.DrivingMotor.GripFriction *= 2;
                }
                if (networkcomponent != null)
                    networkcomponent.RegisterWeapon(CurrentWeapon, Matrix.Identity);
                break;
            case Weapons.Shield:
                // Each spawned effect is created with the game manager ID of this vehicle's
                // competitor entry, which is looked up through the controller's TrackManagerID.
                SceneEntity shield = ShieldComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                shield.World = ParentObject.World;
                // Shield and Absorb are given the vehicle as Parent and start at its own world
                // transform, with no offset.
                shield.Components.GetComponent<ShieldComponent>(true).Parent = ParentObject;
                shield.UpdateType = UpdateType.Scripted;
                Application.SunBurn.ObjectManager.Submit(shield);
                if (networkcomponent != null)
                    networkcomponent.RegisterWeapon(CurrentWeapon, shield.World);
                break;
            case Weapons.ResetLap:
                SceneEntity resetlap = ResetLapParticleComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                resetlap.UpdateType = UpdateType.Scripted;
                // Multiplying World by a translation moves the effect 10 units along the car's
                // forward vector in world space, ahead of the vehicle.
                resetlap.World = ParentObject.World * Matrix.CreateTranslation(ParentObject.World.Forward*10);
                Application.SunBurn.ObjectManager.Submit(resetlap);
                if (networkcomponent != null)
                    networkcomponent.RegisterWeapon(CurrentWeapon, resetlap.World);
                break;
            case Weapons.Absorb:
                SceneEntity absorb = AbsorbComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                absorb.UpdateType = UpdateType.Scripted;
                absorb.World = ParentObject.World;
                absorb.Components.GetComponent<AbsorbComponent>(true).Parent = ParentObject;
                Application.SunBurn.ObjectManager.Submit(absorb);
                if (networkcomponent != null)
                    networkcomponent.RegisterWeapon(CurrentWeapon, absorb.World);
                break;
            case Weapons.Mine:
                SceneEntity mine = MineParticleComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                mine.UpdateType = UpdateType.Scripted;
                // The mine is dropped 7 units behind the vehicle, using Backward where the other
                // effects use Forward.
                mine.World = ParentObject.World * Matrix.CreateTranslation(ParentObject.World.Backward*7);
                Application.SunBurn.ObjectManager.Submit(mine);
                if (networkcomponent != null)
                    networkcomponent.RegisterWeapon(CurrentWeapon, mine.World);
                break;
                case Weapons.PaceCar:
                SceneObject sira = CarFactory.SiraInstance();
                // The pace car starts two track interfaces ahead of the leader and wraps around
                // the lap. For example, with 20 interfaces and the leader at 19, (19 + 2) % 20 =
                // 1.
                sira.Components.GetComponent<SiraController>(true).CurrentInterfaceNum = (trackmanager.getFirstPlace().CurrentInterfaceNum + 2) % trackmanager.GetInterfaceCount();
                trackmanager.ResetCar(sira.Components.GetComponent<SiraController>(true));
                if (networkcomponent != null)
                    networkcomponent.RegisterWeapon(CurrentWeapon, sira.World);
                 break;
            case Weapons.InvertView:
                SceneEntity invert = InvertViewParticleComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                invert.UpdateType = UpdateType.Scripted;
                invert.World = ParentObject.World * Matrix.CreateTranslation(ParentObject.World.Forward * 10);
                Application.SunBurn.ObjectManager.Submit(invert);
                if (networkcomponent != null)
                    networkcomponent.RegisterWeapon(CurrentWeapon, invert.World);
                break;
            case Weapons.InvertControls:
                SceneEntity invertcontrols = InvertControlsParticleComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                invertcontrols.UpdateType = UpdateType.Scripted;
                invertcontrols.World = ParentObject.World * Matrix.CreateTranslation(ParentObject.World.Forward * 10);
                Application.SunBurn.ObjectManager.Submit(invertcontrols);
                if (networkcomponent != null)
                    networkcomponent.RegisterWeapon(CurrentWeapon, invertcontrols.World);
                break;
            default:
                // Cannon, and any weapon value not matched above, spawns a cannon shot 10 units
                // ahead.
                SceneEntity cannon = CannonParticleComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                cannon.UpdateType = UpdateType.Scripted;
                cannon.World = ParentObject.World * Matrix.CreateTranslation(ParentObject.World.Forward * 10);
                Application.SunBurn.ObjectManager.Submit(cannon);
                if (networkcomponent != null)
                    networkcomponent.RegisterWeapon(CurrentWeapon, cannon.World);
                break;
        }
        // Active hands the weapon to UpdateWeapons, which times it from the current activetimer
        // value.
        CurrentWeaponState = WeaponState.Active;
    }
    }
}

namespace HDRExample.Vehicle
{
    /// <summary>
    /// Network-driven variant: weapons arrive through SetWeapon rather than being fired locally,
    /// and the instance registers itself with the gameplay network manager under NetID.
    /// </summary>
    public class GhostWeaponComponent : WeaponComponent
    {
        private int netid;
        /// <summary>
        /// Fetched in OnAddedToParentObject. The NetID setter dereferences it, so NetID can only be
        /// assigned after the component has been added to a parent.
        /// </summary>
        private GamePlayNetworkManager networkmanager;

        public GhostWeaponComponent()
        {
        }

        public int NetID
        {
            get { return netid; }
            set
            {
                netid = value;
                // Registers this component under the new id each time the id is set.
                networkmanager.Submit(netid, this);
                if (HDRGame.raceStyle == RaceStyle.Poker)
                {
                    // In Poker races the sibling GhostCardComponent is given the same id.
                    ParentObject.Components.GetComponent<GhostCardComponent>(true).NetID = netid;
                }
            }
        }

        #region Events

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            networkmanager = Application.SunBurn.GetManager<GamePlayNetworkManager>(true);
        }

        #endregion


        #region Public Methods

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            // Falls back to the ghost input controller if submission found none; SetWeapon needs
            // it for the competitor lookup.
            if (controller == null)
                controller = ParentObject.Components.GetComponent<GhostInputController>(true);
        }

        /// <summary>
        /// Replays a remote weapon. time is how far the effect has already run, in ms. It seeds
        /// activetimer so the effect expires on the same schedule as the sender's. The horsepower
        /// boost here is not reported back to the network. A replayed power-up still active is
        /// ended first, so a boost is given back before the next weapon replaces it.
        /// </summary>
        public void SetWeapon(Weapons weapon, int time, Matrix world)
        {
            activetimer = 10000;
            UpdateWeapons(new GameTime());
            CurrentWeapon = weapon;
            // For example, a Cannon received with time 800 expires locally after roughly 200 more
            // ms. Mine and PaceCar still end on the next update, whatever time is.
            activetimer = time;
            // Replayed weapons skip Ready and start Active, so the local OnUpdate expires them.
            CurrentWeaponState = WeaponState.Active;
            switch (CurrentWeapon)
            {
                // The same boost as ActivateWeapon; the next expiry divides it back.
                case Weapons.Horsepower:
                    for (int i = 0; i < wheels.Count; i++)
                    {
                        wheels[i].Wheel.DrivingMotor.MaximumForwardForce *= 50;
                        wheels[i].Wheel.DrivingMotor.GripFriction *= 2;
                    }
                    break;
                case Weapons.Shield:
                    SceneEntity shield = ShieldComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                    shield.World = ParentObject.World;
                    shield.Components.GetComponent<ShieldComponent>(true).Parent = ParentObject;
                    // DeltaTime passes the elapsed time on to the effect component as well.
                    shield.Components.GetComponent<ShieldComponent>(true).DeltaTime = time;
                    shield.UpdateType = UpdateType.Scripted;
                    Application.SunBurn.ObjectManager.Submit(shield);
                    break;
                case Weapons.ResetLap:
                    SceneEntity resetlap = ResetLapParticleComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                    resetlap.Components.GetComponent<ResetLapParticleComponent>(true).DeltaTime = time;
                    resetlap.UpdateType = UpdateType.Scripted;
                    resetlap.World = world;
                    // Starts from the sender's world and advances along its forward vector by time
                    // / 4 units; for example, 400 ms places it 100 units ahead.
                    resetlap.World = resetlap.World * Matrix.CreateTranslation(resetlap.World.Forward * (float)time / 4);
                    Application.SunBurn.ObjectManager.Submit(resetlap);
                    break;
                case Weapons.Absorb:
                    SceneEntity absorb = AbsorbComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                    absorb.World = ParentObject.World;
                    absorb.Components.GetComponent<AbsorbComponent>(true).Parent = ParentObject;
                    absorb.Components.GetComponent<AbsorbComponent>(true).DeltaTime = time;
                    absorb.UpdateType = UpdateType.Scripted;
                    Application.SunBurn.ObjectManager.Submit(absorb);
                    break;
                case Weapons.Mine:
                    SceneEntity mine = MineParticleComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                    mine.Components.GetComponent<MineParticleComponent>(true).DeltaTime = time;
                    mine.UpdateType = UpdateType.Scripted;
                    // The mine stays exactly where the sender's world put it, with no time offset.
                    mine.World = world;
                    Application.SunBurn.ObjectManager.Submit(mine);
                    break;
                case Weapons.PaceCar:
                    SceneObject sira = CarFactory.SiraInstance();
                    // The pace car ignores time and world and is placed the same way as in
                    // ActivateWeapon.
                    sira.Components.GetComponent<SiraController>(true).CurrentInterfaceNum = (trackmanager.getFirstPlace().CurrentInterfaceNum + 2) % trackmanager.GetInterfaceCount() ;
                    trackmanager.ResetCar(sira.Components.GetComponent<SiraController>(true));
                    break;
                case Weapons.InvertView:
                    SceneEntity invertview = InvertViewParticleComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                    invertview.Components.GetComponent<InvertViewParticleComponent>(true).DeltaTime = time;
                    invertview.UpdateType = UpdateType.Scripted;
                    invertview.World = world;
                    invertview.World = invertview.World * Matrix.CreateTranslation(invertview.World.Forward * (float)time / 4);
                    Application.SunBurn.ObjectManager.Submit(invertview);
                    break;
                case Weapons.InvertControls:
                    SceneEntity invertcontrols = InvertControlsParticleComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                    invertcontrols.Components.GetComponent<InvertControlsParticleComponent>(true).DeltaTime = time;
                    invertcontrols.UpdateType = UpdateType.Scripted;
                    invertcontrols.World = world;
                    invertcontrols.World = world * Matrix.CreateTranslation(world.Forward * (float)time / 4);
                    Application.SunBurn.ObjectManager.Submit(invertcontrols);
                    break;
                default:
                    // The default case replays a cannon shot with the same time offset as
                    // InvertView.
                    SceneEntity cannon = CannonParticleComponent.getInstance(trackmanager.GetCompetitorInfo(controller.TrackManagerID).GetGameManagerID());
                    cannon.Components.GetComponent<CannonParticleComponent>(true).DeltaTime = time;
                    cannon.UpdateType = UpdateType.Scripted;
                    cannon.World = world;
                    cannon.World = world * Matrix.CreateTranslation(world.Forward * (float)time / 4);
                    Application.SunBurn.ObjectManager.Submit(cannon);
                    break;
            }
        }
        #endregion
    }
}

using System;
using System.Linq;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;
using Microsoft.Xna.Framework;
using BEPUVehiclePlugin;
using BEPUPlugin;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.BroadPhaseEntries;
using BEPUphysics.Entities;
using Microsoft.Xna.Framework.GamerServices;
using SynapseGaming.LightingSystem.Core;
using HDRExample.LiveSessions.Live;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// The base controller for a race driver.
    /// </summary>
    public abstract class RaceDriverAbstractController : BaseComponentManualSerialization<ISceneEntity>
    {
        protected int netid;
        public int NetID { get { return netid; }
            set
            {
                netid = value;
                // Setting the id also registers this driver with the network manager under that
                // id. Any position receiver on the same object is kept on the same id.
                GTAttack.Core.Application.SunBurn.GetManager<GamePlayNetworkManager>().Submit(netid, this);
                var pc = ParentObject.Components.GetComponent<PositionReceiverComponent>(false);
                if (pc != null)
                {
                    pc.NetID = netid;
                }
            } 
        }
        /// <summary>
        /// true if this driver is active
        /// </summary>
        public bool Active = true;

        /// <summary>
        /// is this the driver's first update?
        /// </summary>
        protected bool firstUpdate = true;

        /// <summary>
        /// the racedriver's id in the trackmanager
        /// </summary>
        private int _TrackManagerID;
        public int TrackManagerID { get { return _TrackManagerID; } }
        protected Matrix MyTransform;
        protected TrackManager TrackManager;

        protected bool RetiredFromRace;

        /// <summary>
        /// The recover step start position.
        /// </summary>
        protected Vector3 RecoveryStepStartPosition = new Vector3();

        /// <summary>
        /// The recover step max duration.
        /// </summary>
        protected float RecoveryStepMaxDuration = 3f; //seconds

        protected CarController carsystem;
        #region brake and throttle

        /// <summary>
        /// The throttle input.
        /// </summary>
        protected float throttleInput;

        /// <summary>
        /// The steering input.
        /// </summary>
        protected float steeringInput;

        /// <summary>
        /// AI Driver braking
        /// </summary>
        protected bool isBraking = false;
        #endregion
        #region modes and status
        /// <summary>
        /// AI Driver's connection status
        /// </summary>
        protected GI_RaceDriverController_ConnectionStatus ConnectionStatus;

        /// <summary>
        /// The MY car.
        /// </summary>
        public BEPUVehicle MyCar;

        /// <summary>
        /// the rigidBody
        /// </summary>
        public BaseBEPUEntity rigidbody;
        #endregion
        #region recovery
        /// <summary>
        /// The recovery timer.
        /// </summary>
        protected float RecoveryTimer = 0.0f;

        /// <summary>
        /// AI Driver Recovery drive mode
        /// </summary>
        protected GI_RaceDriverRecoveryDriveMode RecoveryDriveMode = GI_RaceDriverRecoveryDriveMode.Forward;

        #endregion
        #region Line Tracking
        /// <summary>
        /// AI Driver's current track line to follow
        /// </summary>
        public int CurrRLN = 0;

        /// <summary>
        /// AI Driver's current track way point
        /// </summary>
        public int CurrentInterfaceNum = 0;

        /// <summary>
        /// AI Driver's previous track way point
        /// </summary>
        public int PreviousInterfaceNum = 0;

        public TrackInterface CurrentTarget = null;
        public TrackInterface PreviousTarget = null;


        protected Vector3 ForwardVector2D = Vector3.Zero;

        protected Vector3 CurrentTargetLook2D = Vector3.Zero;

        protected Vector3 VelocityVector2D = Vector3.Zero;

        protected GI_RaceDriverNavigationMode NavMode;


        protected float CrashTimer = 0.0f;

        private Vector3 down = new Vector3(0, -250, 0);

        #endregion

        /// <summary>
        /// is the "driver" is inverted?
        /// </summary>
        private bool isInverted = false;
        /// <summary>
        /// Are the driver's controls inverted
        /// </summary>
        private bool isCInverted = false;

        private float invertedtimer = 6000; //6 seconds
        private float invertedCtimer = 6000; //6 seconds

        /// <summary>
        /// while this counts down, the driver cannot be reset
        /// </summary>
        private float resetcounter = 3000;
        protected bool canreset = true;

        /// <summary>
        /// gets the current throttle from the Race Driver Controller
        /// </summary>
        public abstract float GetThrottle();

        /// <summary>
        /// get the current steer from the Race Driver Controller
        /// </summary>
        public abstract float GetSteering();

        /// <summary>
        /// get the current brake from the Race Driver Controller
        /// </summary>
        public abstract bool IsBraking();

        /// <summary>
        /// get the Race Driver's current MPH
        /// </summary>
        public abstract float GetCurrentMPH();

        public abstract int GetCurrentRaceLine();

        public abstract int GetCurrentTarget();

        /// <summary>
        /// get the Race Driver's current navigation mode
        /// </summary>
        public abstract GI_RaceDriverNavigationMode GetNavigationMode();

        /// <summary>
        /// gets whether or not the driver is active
        /// </summary>
        public abstract bool IsActive();

        /// <summary>
        /// gets the driver's current gear status
        /// </summary>
        public abstract GI_RaceDriverController_GearStatus GetGearStatus();

        /// <summary>
        /// sets the manager id
        /// </summary>
        /// <param name="id">race driver id</param>
        public void SetManagerID(int id)
        {
            _TrackManagerID = id;
        }
        /// <summary>
        /// gets the connection status
        /// </summary>
        public GI_RaceDriverController_ConnectionStatus GetConnectionStatus()
        {
            return ConnectionStatus;
        }
        public void SetConnectionStatus()
        {
            // This only ever sets the status to Disconnected. UnRetireFromRace or the first update
            // set it back to Connected.
            this.ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Disconnected;
        }

        /// <summary>
        /// clears to memory and unloads resources
        /// </summary>
        protected virtual void ClearMemory()
        {
            CurrentTarget = null;
            PreviousTarget = null;
            TrackManager = null;
        }

        /// <summary>
        /// activate or deactivate the recovery mode
        /// </summary>
        /// <param name="activate"></param>
        protected void ActivateRecoveryMode(bool activate)
        {
            if (activate)
            {
                NavMode = GI_RaceDriverNavigationMode.Recovery;
                RecoveryTimer = 0.0f;
                // Recovery starts timing from zero and always begins by driving forward. The
                // current position is stored so later progress can be measured from it.
                RecoveryStepStartPosition = ParentObject.World.Translation;
                RecoveryDriveMode = GI_RaceDriverRecoveryDriveMode.Forward;
            }
            else
            {
                NavMode = GI_RaceDriverNavigationMode.LineFollowing;
            }
        }

        public bool IsInverted
        {
            get
            {
                return this.isInverted;
            }
            set
            {
                this.isInverted = value;
                if (this.isInverted)
                {
                    this.invertedtimer = 6000;
                }
            }
        }

        public bool IsControlsInverted
        {
            get
            {
                return this.isCInverted;
            }
            set
            {
                this.isCInverted = value;
                if (this.isCInverted)
                {
                    this.invertedCtimer = 6000;
                }
            }
        }

        /// <summary>
        /// disable the car's ability to reset for a given time
        /// </summary>
        public void DisableReset()
        {
            // Calling this again while already disabled restarts the full 3000 ms cooldown.
            resetcounter = 3000;
            canreset = false;
        }

        public void RetireFromRace()
        {
            ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Disconnected;
            // TrackManager must be set before this is called, since the id is taken from
            // SetManagerID.
            TrackManager.RetireFromRace(TrackManagerID);

            RetiredFromRace = true;
        }

        public void UnRetireFromRace()
        {
            ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Connected;
            RetiredFromRace = false;
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            // This one-time setup runs on the first update after the driver is submitted to an
            // object manager. It needs TrackManager, which is assigned in OnSubmittedToManager,
            // and it throws if that was never set.
            if (firstUpdate)
            {
                // Every fresh start clears any earlier retirement and marks the driver connected.
                UnRetireFromRace();
                if (MyCar == null)
                {
                    
                    MyCar = ParentObject.Components.GetComponent<BEPUVehicle>();
                }
                if (carsystem == null)
                {

                    carsystem = ParentObject.Components.GetComponent<CarController>();
                }

                this.CurrentInterfaceNum = 0;
                this.ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Connected;
                // PreviousInterfaceNum is the waypoint before the current one, wrapping to the
                // last index when the current is 0. Because CurrentInterfaceNum was just set to 0,
                // this always takes the wrap branch: with 12 interfaces it becomes 11. With no
                // interfaces it becomes -1, which is why the lookups below are guarded by the
                // count check.
                this.PreviousInterfaceNum = ((this.CurrentInterfaceNum != 0) ? (this.CurrentInterfaceNum - 1) : (this.PreviousInterfaceNum = this.TrackManager.TrackInterfaces.Count - 1));
                if (this.TrackManager.TrackInterfaces.Count > 0)
                {
                    this.CurrentTarget = this.TrackManager.TrackInterfaces[this.CurrentInterfaceNum];
                    this.PreviousTarget = this.TrackManager.TrackInterfaces[this.PreviousInterfaceNum];

                    // Forward and target direction are flattened to the XZ plane and normalized,
                    // so heights do not affect steering comparisons.
                    this.ForwardVector2D = new Vector3(ParentObject.World.Forward.X, 0f, ParentObject.World.Forward.Z);
                    this.ForwardVector2D.Normalize();
                    this.CurrentTargetLook2D = new Vector3(this.CurrentTarget.Direction.X, 0f, this.CurrentTarget.Direction.Z);
                    this.CurrentTargetLook2D.Normalize();
                }
            }

            // Both inverted timers count down in milliseconds and clear their flag once they go
            // below zero. Setting the flag again restarts the countdown at 6000, so repeated
            // triggers extend the effect rather than stacking.
            invertedtimer -= gametime.ElapsedGameTime.Milliseconds;
            if (invertedtimer < 0)
                this.isInverted = false;
            invertedCtimer -= gametime.ElapsedGameTime.Milliseconds;
            if (invertedCtimer < 0)
                this.isCInverted = false;
            this.MyTransform = ParentObject.World;
            
            // Above 10 units per second (squared length over 100), a downward impulse of 250 is
            // applied every update to press the car onto the track. Slower cars get no extra
            // downforce.
            if (rigidbody.LinearVelocity.LengthSquared() > 100)
            {
                rigidbody.PhysicsEntity.ApplyLinearImpulse(ref down);
            }
            // A car whose height drops below -7.5 is treated as fallen off the track and is handed
            // to the track manager for a reset. This check runs every update and does not look at
            // canreset.
            if (MyTransform.Translation.Y < -7.5f)
            {
                TrackManager.ResetCar(TrackManagerID);
            }
            if (!canreset)
            {
                // The reset cooldown only counts down while resets are disabled. With 16 ms
                // frames, the 3000 ms set by DisableReset clears after about 188 updates.
                resetcounter -= gametime.ElapsedGameTime.Milliseconds;
                if (resetcounter < 0)
                    canreset = true;
            }
        }


        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            this.MyCar = ParentObject.Components.GetComponent<BEPUVehicle>(false);
            this.carsystem = ParentObject.Components.GetComponent<CarController>(false);
            var b = ParentObject.Components.GetComponent<BEPUPlugin.Components.BEPUBox>();
            // Each car gets its own collision group. The same group is registered with the track
            // manager as the car hull on submission, so the box must already be set up here.
            b.CollisionInformation.CollisionRules.Group = new CollisionGroup();
            this.rigidbody = b;
        }

        public override void OnSubmittedToManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            if (manager is IObjectManager)
            {
                // Track registration happens only for object managers. Setting firstUpdate here
                // makes the next update redo target setup for the track that is now active.
                TrackManager = GTAttack.Core.Application.Instance.ActiveGameState.SunBurn.GetManager<TrackManager>();
                var b = ParentObject.Components.GetComponent<BEPUPlugin.Components.BEPUBox>();
                firstUpdate = true;
                this.TrackManager.AddCarHull(b.CollisionInformation.CollisionRules.Group);
            }
        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public override void SetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.SetObjectData(info, context);
        }
    }
}

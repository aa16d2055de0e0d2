/*
 * Drives a computer-controlled car that removes itself after a timer. Each update it finds which
 * pair of track interfaces the car lies between and reads a target speed from the matching
 * race-line node. It turns that speed into a throttle ratio and a steering value aimed at a point
 * ahead on the road, and other components read both through the getters. It needs a BEPUVehicle
 * and a SiraCarController on the same entity, and it fetches the track manager on submission to
 * the object manager. CurrentTarget and PreviousTarget must be assigned before the first update,
 * and nothing beyond the base data is serialized.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using BEPUVehiclePlugin;
using BEPUPlugin.Components;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Components;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization;
using GTAttack.Core;

namespace HDRExample.Vehicle
{
    public class SiraController : BaseComponentManualSerialization<ISceneEntity>
    {
        protected Matrix MyTransform;
        protected TrackManager TrackManager;

        protected SiraCarController carsystem;

        protected float Throttle;
        protected float Steering;
        protected bool isBraking;
        protected GI_RaceDriverController_ConnectionStatus ConnectionStatus;
        public BEPUVehicle MyCar;
        public BaseBEPUEntity rigidbody;
        public int CurrRLN;
        public int CurrentInterfaceNum;
        public int PreviousInterfaceNum;
        public TrackInterface CurrentTarget;
        public TrackInterface PreviousTarget;
        protected GI_RaceDriverNavigationMode NavMode;
        private float CurrentSpeed, TargetSpeed, PrevSpeed;
        private Vector3 CurrentPosition;
        private int TempRLN, PrevRLN;
        public bool Active = true;
        protected bool firstUpdate = true;
        /// <summary>
        /// Applied as an impulse on every update, whatever the frame time, pressing the car down.
        /// </summary>
        private Vector3 down = new Vector3(0, -50, 0);
        private Vector3 VectorToTarget;
        protected Vector3 ForwardVector2D = Vector3.Zero;
        protected Vector3 CurrentTargetLook2D = Vector3.Zero;
        protected Vector3 VelocityVector2D = Vector3.Zero;
        private float CurrentTargetSpeed = 200;
        private float PrevTargetSpeed = 200;
        private bool mergeInProgress;
        private float mergeAheadDistance;
        private float PredictionSpeedRatio;
        private float MinPredictionDistance, MaxPredictionDistance;
        private float maxSpeedBias = 80;
        /// <summary>
        /// Milliseconds left before CarFactory.RemoveSira is called; 15000 gives 15 seconds.
        /// </summary>
        public float timer = 15000;
        private RaceTrackManager_TrackData TrackData = new RaceTrackManager_TrackData();
        private Matrix I = Matrix.Identity;
        private float LaneChangeInterpolator;
        private float LaneChangeDuration = 1.0f;
        /// <summary>
        /// Starts at -1 so the first update can never report braking.
        /// </summary>
        private float prevThrottle = -1f;
        private Plane CurrentTargetPlane, PreviousTargetPlane;

        public GI_RaceDriverController_ConnectionStatus GetConnectionStatus()
        {
            return ConnectionStatus;
        }

        public float GetThrottle()
        {
            return Throttle;
        }

        public float GetSteering()
        {
            return Steering;
        }

        public bool IsBraking()
        {
            return isBraking;
        }

        public int GetCurrentRaceLine()
        {
            return TempRLN;
        }

        public bool IsActive()
        {
            return Active;
        }

        public float GetCurrentMPH()
        {
            if (MyCar == null)
            {
                return 0.0f;
            }
            else
            {
                // Scales the body's speed by 3.6. MyCar and rigidbody are set and cleared
                // together, so the MyCar check also covers rigidbody.
                return ((rigidbody.LinearVelocity.Length()) * 3.6f);
            }
        }

        // update the current track position by doing background calculations
        // based on position in 3D space
        private void UpdateTrackPosition()
        {
            // Each interface's direction is flattened to the horizontal and passed, with its
            // position, to ConstructPlane. A non-negative DotCoordinate of the car against the
            // resulting plane is taken as having passed that interface.
            Vector3 CurrentTargetLook3D = CurrentTarget.Direction;
            CurrentTargetLook3D.Y = 0;

            Vector3 PreviousTargetLook3D = PreviousTarget.Direction;
            PreviousTargetLook3D.Y = 0;

            CurrentTargetLook3D.Normalize();
            PreviousTargetLook3D.Normalize();

            TrackManager.ConstructPlane(ref CurrentTargetLook3D, CurrentTarget.ParentObject.World.Translation, out CurrentTargetPlane);
            TrackManager.ConstructPlane(ref PreviousTargetLook3D, PreviousTarget.ParentObject.World.Translation, out PreviousTargetPlane);

            // Passing the current interface moves both targets one step forward and wraps after
            // the last one; with 10 interfaces, passing number 9 makes 0 the next target.
            if (CurrentTargetPlane.DotCoordinate(CurrentPosition) >= 0)
            {
                PrevTargetSpeed = CurrentTargetSpeed;
                PreviousTarget = CurrentTarget;
                PreviousInterfaceNum = CurrentInterfaceNum;

                // increment the interface number
                CurrentInterfaceNum++;

                // continue all processing after interface is incremented and adjusted
                if (CurrentInterfaceNum == TrackManager.TrackInterfaces.Count)
                    CurrentInterfaceNum = 0;

                CurrentTarget = TrackManager.GetInterface(CurrentInterfaceNum);
                CurrentTargetLook2D.X = CurrentTarget.Direction.X;
                CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;
                CurrentTargetLook2D.Y = 0;
                CurrentTargetLook2D.Normalize();
            }
            else if (!(PreviousTargetPlane.DotCoordinate(CurrentPosition) >= 0))
            {
                // we've fallen behind the previous interface, so step back
                CurrentInterfaceNum = PreviousInterfaceNum;

                // Stepping back wraps the other way, so previous index 0 becomes Count - 1.
                if (PreviousInterfaceNum != 0)
                    PreviousInterfaceNum--;
                else
                    PreviousInterfaceNum = TrackManager.TrackInterfaces.Count - 1;

                CurrentTarget = PreviousTarget;
                PreviousTarget = TrackManager.GetInterface(PreviousInterfaceNum);
                CurrentTargetLook2D.X = CurrentTarget.Direction.X;
                CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;
                CurrentTargetLook2D.Y = 0;
                CurrentTargetLook2D.Normalize();
            }
        }

        private void ComputeTargetSpeed(RaceTrackManager_RaceLineNode tarNode)
        {
            if (tarNode == null)
                return;

            // The node's processed speed is halved; a null node leaves the previous target speed
            // in place.
            CurrentTargetSpeed = tarNode.GetProcessedSpeed() / 2;
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            // When the timer runs out the car is removed and the rest of the update is skipped.
            timer -= gametime.ElapsedGameTime.Milliseconds;
            if (timer < 0)
            {
                CarFactory.RemoveSira();
                return;
            }

            if (firstUpdate)
            {
                // One-time setup marks the controller connected and starts steering along the
                // car's current forward direction; TrackManager must already be set by then.
                MyTransform = ParentObject.World;

                ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Connected;

                PredictionSpeedRatio = TrackManager.Prediction_SpeedRatio;
                MinPredictionDistance = TrackManager.MinTrackPrediction;
                MaxPredictionDistance = TrackManager.MaxTrackPrediction;

                TrackManager.GetTrackData(CurrentInterfaceNum, ref MyTransform, ref TrackData, ref I);

                PrevRLN = CurrRLN;

                NavMode = GI_RaceDriverNavigationMode.LineFollowing;

                VectorToTarget = MyTransform.Forward;

                firstUpdate = false;
            }

            // The prediction settings are reread every update so changes on the track manager take
            // effect.
            PredictionSpeedRatio = TrackManager.Prediction_SpeedRatio;
            MinPredictionDistance = TrackManager.MinTrackPrediction;
            MaxPredictionDistance = TrackManager.MaxTrackPrediction;

            MyTransform = ParentObject.World;

            rigidbody.PhysicsEntity.ApplyLinearImpulse(ref down);
            CurrentPosition = MyTransform.Translation;


            // A missing track manager or a disconnected status skips driving and marks the
            // controller disconnected; only the first update ever sets Connected.
            if (!(TrackManager == null) && !(ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected))
            {
                CurrentSpeed = GetCurrentMPH();


                isBraking = false;

                mergeInProgress = false;
                mergeAheadDistance = 0;

                UpdateTrackPosition();
                TrackManager.GetTrackData(CurrentInterfaceNum, ref MyTransform, ref TrackData, ref I);

                // first, we need to find the current race line node that we belong to
                TempRLN = CurrentTarget.GetMatchingRaceLineNodeIndex(CurrRLN);


                // TempRLN indexes the current target's node list, so the matching index must be
                // valid for that list.
                ComputeTargetSpeed(CurrentTarget.nodes[TempRLN]);
                TargetSpeed = CurrentTargetSpeed;

                // now we can find the direction to the target
                // this will be from the current node to the next node with a safe prediction window

                float proc_predictDist = MathHelper.Clamp(CurrentSpeed * PredictionSpeedRatio, MinPredictionDistance, MaxPredictionDistance);
                // The look-ahead distance grows with speed and is clamped between the track
                // manager's limits, and the lane blend fraction passed along is clamped to 0 to 1.
                Vector3 roadAheadPoint = TrackManager.GetRoadAheadPoint(CurrentInterfaceNum, TempRLN, PrevRLN, MathHelper.Clamp(LaneChangeInterpolator / LaneChangeDuration, 0, 1), CurrentPosition, proc_predictDist, ref mergeInProgress, 150, ref mergeAheadDistance);
                VectorToTarget = roadAheadPoint - CurrentPosition;

                // update other useful vectors
                ForwardVector2D.X = MyTransform.Forward.X;
                ForwardVector2D.Z = MyTransform.Forward.Z;
                ForwardVector2D.Normalize();

                VelocityVector2D.X = rigidbody.LinearVelocity.X;
                VelocityVector2D.Z = rigidbody.LinearVelocity.Z;


                // Throttle is the target speed as a share of top speed, so a target of 60 with
                // MaxSpeed 120 gives 0.5; any drop from the previous value counts as braking.
                Throttle = TargetSpeed / carsystem.MaxSpeed;

                if (prevThrottle > Throttle)
                {
                    isBraking = true;
                }

                prevThrottle = Throttle;
                // Removing height lets the steering angle be measured in the ground plane.
                VectorToTarget.Y = 0;
                VectorToTarget.Normalize();

                //now turning
                Vector3 flatForward = new Vector3(MyTransform.Forward.X, 0, MyTransform.Forward.Z);
                flatForward.Normalize();
                Vector3 cross = Vector3.Cross(flatForward, VectorToTarget);


                float targetSteering = 0;
                // For two unit vectors the cross length is the sine of the angle between them.
                // Multiplied by 7.5, it reaches the clamp of 1 beyond about 7.7 degrees, and a
                // target straight ahead or straight behind gives 0.
                targetSteering = (cross.Length()) * 7.5f;
                // The sign gives the side: with forward (0, 0, -1) and a target to the left at
                // (-1, 0, 0), cross.Y is 1 and steering becomes negative.
                if (cross.Y > 0)
                {
                    targetSteering = -(targetSteering);
                }

                // Steering moves toward its target by speed / 80, capped at 1. At a standstill it
                // does not change, at 40 it moves halfway, and at 80 or more it takes the target
                // at once.
                float angleBiasFactor = Math.Min(CurrentSpeed / maxSpeedBias, 1.0f);

                Steering = MathHelper.Lerp(Steering, MathHelper.Clamp(targetSteering, -1, 1), angleBiasFactor);
                PrevSpeed = TargetSpeed;
            }
            else
            {
                ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Disconnected;
            }
        }

        public int GetCurrentTarget()
        {
            return CurrentInterfaceNum;
        }

        public int GetPreviousTarget()
        {
            // Returns the interface before the current one, wrapping 0 to Count - 1, or -1 when
            // disconnected.
            if (ConnectionStatus != GI_RaceDriverController_ConnectionStatus.Disconnected)
            {
                if (CurrentInterfaceNum != 0)
                    return (CurrentInterfaceNum - 1);
                else
                    return (TrackManager.TrackInterfaces.Count - 1);
            }

            return -1;
        }

        public Vector3 GetCurrentPosition()
        {
            return ParentObject.World.Translation;
        }

        public Vector3 GetVectorToTarget()
        {
            if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected)
            {
                // A zero vector signals a disconnected controller.
                return Vector3.Zero;
            }
            else
            {
                return VectorToTarget;
            }
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            // Only submission to the object manager fetches the track manager; other managers
            // leave it unchanged.
            if ((manager as ObjectManager) != null)
            {
                TrackManager = Application.SunBurn.GetManager<TrackManager>(true);
            }
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();

            // Both components must be on the same entity, and the vehicle's body component is what
            // the speed reading and the downforce impulse use.
            MyCar = ParentObject.Components.GetComponent<BEPUVehicle>(true);

            carsystem = ParentObject.Components.GetComponent<SiraCarController>(true);

            rigidbody = MyCar.VehicleBodyPhysicsComponent;
        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();

            // Clears every reference the controller holds, including both target interfaces.
            rigidbody = null;
            MyCar = null;
            TrackManager = null;
            TrackData = null;
            CurrentTarget = null;
            PreviousTarget = null;
            carsystem = null;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the base data is written; the controller's own state is not saved.
            base.GetObjectData(info, context);
        }

        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
        }
    }
}

/*
 * Drives an AI car along the track. Each update it works out which pair of track interfaces the
 * car lies between and takes a target speed from the race-line node at the current interface. It
 * then asks TrackManager for a point on the road ahead and turns these into Throttle and Steering,
 * which other code reads through the getters. It also detects when the car faces away from the
 * track, moves against it or is too slow. In that case it enters a recovery mode that alternates
 * reversing and driving forward, and asks TrackManager to reset the car after three seconds.
 * Minimum-speed and target-speed overrides from other callers last for one driving update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using SynapseGaming.LightingSystem.Core;
using System.Xml.Serialization;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Editor;
using System.Runtime.Serialization;

namespace HDRExample.Vehicle
{
    public class GI_RaceDriverAIController : RaceDriverAbstractController
    {
        /// <summary>
        /// Replaced by ComputeTargetSpeed with the current node's processed speed, and kept
        /// unchanged when that node is null.
        /// </summary>
        private float CurrentTargetSpeed = 200.00f;
        private float PrevTargetSpeed = 200.00f;

        private RaceTrackManager_TrackData TrackData = new RaceTrackManager_TrackData();
        private RaceTrackManager_TrackData ThreatTrackData = new RaceTrackManager_TrackData();

        private float CurrentSpeed;
        private float TargetSpeed;
        private float PrevSpeed;
        private Vector3 CurrentPosition = Vector3.Zero;
        private int TempRLN;
        private int PrevRLN;
        private Vector3 VectorToTarget;
        /// <summary>
        /// Reset every update and then filled by GetRoadAheadPoint through its ref parameters.
        /// </summary>
        private bool mergeInProgress = false;
        private float mergeAheadDistance = 0;

        /// <summary>
        /// Copied from TrackManager on the first update and used to clamp how far ahead the car
        /// looks.
        /// </summary>
        private float PredictionSpeedRatio;
        private float MinPredictionDistance;
        private float MaxPredictionDistance;

        //time until driver may attempt another lane change
        private int LaneChangeDecisionCounter = 0;
        //time during lane change to interpolate between previous and current
        private float LaneChangeDuration = 1.0f; //in seconds
        /// <summary>
        /// Accumulates seconds while racing. Divided by LaneChangeDuration and clamped to 0..1, it
        /// gives the blend between the previous and current race lines.
        /// </summary>
        private float LaneChangeInterpolator = 0.0f;

        /// <summary>
        /// -1 means no override. The recovery logic tests for exactly -1, so any other value,
        /// including 0, counts as an active override.
        /// </summary>
        private float MinimumSpeed = -1.0f;
        private float TargetSpeedOverride = -1.0f;

        private Vector3 TargetOverride = Vector3.Zero;

        //Have finished the race
        private bool FinishedRace = false;
        private bool ResettingCar = false;

        /// <summary>
        /// Scratch vectors for the horizontal interface normals built in UpdateTrackPosition.
        /// </summary>
        private Vector3 pn1 = Vector3.Zero;
        private Vector3 pn2 = Vector3.Zero;
        private Plane CurrentTargetPlane;
        private Plane PreviousTargetPlane;

        private float Steering, Throttle;
        /// <summary>
        /// Starts at -1, so the first computed throttle cannot register as braking: even full
        /// reverse (-1) is not lower than it.
        /// </summary>
        private float prevThrottle = -1.0f;

        /// <summary>
        /// Identity matrix passed by reference to TrackManager.GetTrackData.
        /// </summary>
        private Matrix I = Matrix.Identity;

        private bool isTargetOverride = false;

        public override float GetThrottle()
        {
            return this.Throttle;
        }

        public override float GetSteering()
        {
            return this.Steering;
        }

        public override bool IsBraking()
        {
            return this.isBraking;
        }

        public override int GetCurrentRaceLine()
        {
            return TempRLN;
        }

        public override bool IsActive()
        {
            return Active;
        }

        public override float GetCurrentMPH()
        {
            if (MyCar == null)
            {
                return 0.0f;
            }

            return this.rigidbody.LinearVelocity.Length() * 3.6f;
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is IObjectManager)
            {
                this.ClearMemory();
            }
        }
        /// <summary>
        /// When overide is false, the stored target is left as it was but ignored, because OnUpdate
        /// reads isTargetOverride first.
        /// </summary>
        public void SetTargetOverride(Vector3 target, bool overide)
        {
            isTargetOverride = overide;
            if (isTargetOverride == true)
            {
                TargetOverride = target;
            }
        }

        protected override void ClearMemory()
        {
            base.ClearMemory();
        }

        /// <summary>
        /// Places a vertical plane through each of the current and previous interfaces, facing
        /// along its flattened direction. If the car is on the positive side of the current plane
        /// it has passed that interface, so the pair advances. If it is only past the previous
        /// plane, the nearest interface is looked up again. Otherwise the car has gone backwards
        /// and the pair steps back by one.
        /// </summary>
        private void UpdateTrackPosition()
        {
            // Y is zeroed so the planes are vertical and a sloped interface direction does not
            // tilt the crossing test.
            pn1.X = CurrentTarget.Direction.X;
            pn1.Y = 0.0f;
            pn1.Z = CurrentTarget.Direction.Z;
            pn2.X = PreviousTarget.Direction.X;
            pn2.Y = 0.0f;
            pn2.Z = PreviousTarget.Direction.Z;

            pn1.Normalize();
            pn2.Normalize();

            TrackManager.ConstructPlane(ref  pn1, CurrentTarget.ParentObject.World.Translation, out CurrentTargetPlane);
            TrackManager.ConstructPlane(ref pn2, PreviousTarget.ParentObject.World.Translation, out PreviousTargetPlane);

            // A point lying exactly on the plane gives 0 and already counts as having crossed the
            // interface.
            bool checktargetplane = CurrentTargetPlane.DotCoordinate(CurrentPosition) >= 0.0f;
            if (checktargetplane) 
            {
                PrevTargetSpeed = CurrentTargetSpeed;
                PreviousTarget = CurrentTarget;
                PreviousInterfaceNum = CurrentInterfaceNum;
                // Laps are counted when interface 0 is passed. FinishedRace latches on the first
                // true result, so GetCompetitorInfo runs once per race.
                if (CurrentInterfaceNum == 0)
                {
                    if (TrackManager.IncreaseLap(this.TrackManagerID))
                    {
                        if (FinishedRace == false)
                        {
                            TrackManager.GetCompetitorInfo(this.TrackManagerID);
                            FinishedRace = true;
                        }
                    }
                }

                CurrentInterfaceNum++;
                // Wraps around: with 40 interfaces, passing interface 39 makes interface 0 the
                // next target.
                if (CurrentInterfaceNum == TrackManager.TrackInterfaces.Count)
                {
                    CurrentInterfaceNum = 0;
                }

                CurrentTarget = TrackManager.GetInterface(CurrentInterfaceNum);
                CurrentTargetLook2D.X = CurrentTarget.Direction.X;
                CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;
                CurrentTargetLook2D.Y = 0.0f;
                CurrentTargetLook2D.Normalize();
            }
            else if (PreviousTargetPlane.DotCoordinate(CurrentPosition) >= 0.0f) // between the previous and the current interface
            {
                //Test the current position to see if interfacenum has changed
                Vector3 ps = this.MyTransform.Translation;
                // -1 means no interface was found, and then the current pair is left unchanged.
                int tempInterfaceNum = TrackManager.GetInterface(ref ps);
                if ((tempInterfaceNum > -1) && (tempInterfaceNum != CurrentInterfaceNum))
                {
                    //set CurrentInterface = foundInterface
                    CurrentInterfaceNum = tempInterfaceNum;
                    //set PreviousInterface = CurrentInterface - 1
                    PreviousInterfaceNum = CurrentInterfaceNum - 1;
                    // If the found interface is 0, the previous one becomes the last interface,
                    // matching the forward wrap.
                    if (PreviousInterfaceNum < 0)
                    {
                        PreviousInterfaceNum = this.TrackManager.GetInterfaceCount() - 1;
                    }

                    CurrentTarget = this.TrackManager.GetInterface(CurrentInterfaceNum);
                    PreviousTarget = this.TrackManager.GetInterface(PreviousInterfaceNum);

                    CurrentTargetLook2D.X = CurrentTarget.Direction.X;
                    CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;
                    CurrentTargetLook2D.Y = 0.0f;
                    CurrentTargetLook2D.Normalize();
                }
            }
            else // car is gone too far
            {
                // Backing over interface 0 undoes the lap that IncreaseLap counted when it was
                // crossed forwards.
                if (PreviousInterfaceNum == 0)
                {
                    TrackManager.DecreaseLap(this.TrackManagerID);
                }

                // Shifts the pair back one step: previous 5 and current 6 become previous 4 and
                // current 5, and previous 0 becomes current 0 with previous set to the last index.
                CurrentInterfaceNum = PreviousInterfaceNum;

                PreviousInterfaceNum--;
                if (PreviousInterfaceNum < 0)
                {
                    PreviousInterfaceNum = this.TrackManager.TrackInterfaces.Count - 1;
                }
                CurrentTarget = PreviousTarget;
                PreviousTarget = this.TrackManager.GetInterface(PreviousInterfaceNum);
                CurrentTargetLook2D.X = CurrentTarget.Direction.X;
                CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;
                CurrentTargetLook2D.Y = 0.0f;
                CurrentTargetLook2D.Normalize();
            }
        }

        private void ComputeTargetSpeed(RaceTrackManager_RaceLineNode tarNode)
        {
            if (tarNode == null)
            {
                return;
            }

            CurrentTargetSpeed = tarNode.GetProcessedSpeed();
        }

        /// <summary>
        /// Get a position point to approach based on its full path in relation to a
        /// desired distance to travel along this path.
        /// </summary>
        public Vector3 GetApproachVector(Vector3 targetPos, int obstructionTargetInterface, float distanceToPreempt, bool left, float space, bool flipped)
        {
            Vector3 result;
            int count = 0;
            TrackInterface tempInterface;
            // Remaining distance still to be walked along the chain of wall points.
            float distToDest = distanceToPreempt;

            // Cannot use an unprepared manager
            if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected)
            {
                return Vector3.Zero;
            }

            //Left side
            if (left)
            {
                // Walks to lower interface indices, at most 250 steps. Each step aims at a point
                // half of space in from a wall and spends the straight-line distance to it. Once a
                // segment is longer than what is left, the point that far along it is returned.
                // With distanceToPreempt 30, a first point 20 away leaves 10, and if the next
                // point is 25 away the result is 10 units toward it. If 250 steps never use up the
                // distance, the method returns Vector3.Zero.
                while (count < 250)
                {
                    //Calc proper target interface.
                    if (obstructionTargetInterface == 0)
                    {
                        obstructionTargetInterface = TrackManager.TrackInterfaces.Count - 1;
                    }
                    else
                    {
                        obstructionTargetInterface--;
                    }

                    tempInterface = TrackManager.TrackInterfaces[obstructionTargetInterface];

                    // Horizontal vector perpendicular to the interface direction, used to move the
                    // aim point off the wall by half of space.
                    Vector3 myRight = Vector3.Cross(Vector3.Up, tempInterface.Direction);
                    myRight.Normalize();

                    // flipped takes the opposite wall, and on this branch it offsets along the
                    // interface object's World.Right instead of myRight.
                    if (flipped)
                    {
                        result = tempInterface.RightWallNode - (tempInterface.ParentObject.World.Right * (space * 0.5f));
                    }
                    else
                    {
                        result = tempInterface.LeftWallNode + (myRight * (space * 0.5f));
                    }

                    Vector3 direction = result - targetPos;
                    direction.Normalize();

                    float prevDistToTarg = Vector3.Distance(result, targetPos);
                    if (prevDistToTarg > distToDest)
                    {
                        return targetPos + (direction * distToDest);
                    }
                    else
                    {
                        targetPos = result;
                        distToDest -= prevDistToTarg;
                    }
                    count++;
                }
            }
            else //right side
            {
                // Mirror of the left-side walk: it aims in from the right wall, or from the left
                // wall when flipped.
                while (count < 250)
                {
                    //Calc proper target interface.
                    if (obstructionTargetInterface == 0)
                    {
                        obstructionTargetInterface = TrackManager.TrackInterfaces.Count - 1;
                    }
                    else
                    {
                        obstructionTargetInterface--;
                    }

                    tempInterface = TrackManager.TrackInterfaces[obstructionTargetInterface];

                    Vector3 myRight = Vector3.Cross(Vector3.Up, tempInterface.Direction);
                    myRight.Normalize();

                    if (flipped)
                    {
                        result = tempInterface.LeftWallNode + (myRight * (space * 0.5f));
                    }
                    else
                    {
                        result = tempInterface.RightWallNode - (myRight * (space * 0.5f));
                    }

                    Vector3 direction = result - targetPos;
                    direction.Normalize();

                    float prevDistToTarg = Vector3.Distance(result, targetPos);
                    if (prevDistToTarg > distToDest)
                    {
                        return targetPos + (direction * distToDest);
                    }
                    else
                    {
                        targetPos = result;
                        distToDest -= prevDistToTarg;
                    }
                    count++;
                }
            }

            return Vector3.Zero;
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            // First-update setup: it copies prediction tuning from TrackManager, fetches track
            // data for the starting interface and starts line following. LaneChangeDecisionCounter
            // starts at -500, so it needs 500 running updates to reach zero.
            if (firstUpdate)
            {
                this.FinishedRace = false;
                this.PredictionSpeedRatio = TrackManager.Prediction_SpeedRatio;
                this.MinPredictionDistance = TrackManager.MinTrackPrediction;
                this.MaxPredictionDistance = TrackManager.MaxTrackPrediction;
                Matrix parentWorld = this.ParentObject.World;
                this.TrackManager.GetTrackData(CurrentInterfaceNum, 
                    ref parentWorld, ref TrackData, ref I);
                this.PrevRLN = this.CurrRLN;

                NavMode = GI_RaceDriverNavigationMode.LineFollowing;

                VectorToTarget = this.MyTransform.Forward;

                LaneChangeDecisionCounter = -500;

                CrashTimer = 0.0f;

                this.firstUpdate = false;
            }

            CurrentPosition = this.MyTransform.Translation;

            float blockingMechanicThrottle = 0.0f;
            bool blockingMechanicApplied = false;

            //Check to make sure we are connected to a track still
            if (this.TrackManager == null)
            { 
                this.ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Disconnected;
                return;
            }
            
            //Do not do pathing or control if we are inactive, retired or resetting the car
            if ((!Active) || (RetiredFromRace == true) || ResettingCar == true)
            {
                Throttle = 0.0f;
                Steering = 0.0f;

                NavMode = GI_RaceDriverNavigationMode.Recovery;

                this.SetMinimumSpeed(-1.0f);
                this.SetTargetSpeedOverride(-1.0f);

                return;
            }

            CurrentSpeed = GetCurrentMPH();

            // Find race status
            RaceTrackManager_RaceStatus status = TrackManager.GetRaceStatus();

            // Braking is worked out afresh each update from whether the throttle dropped.
            isBraking = false;

            mergeInProgress = false;
            mergeAheadDistance = 0;

            // Only count lane change time while the race is running
            if ((status == RaceTrackManager_RaceStatus.Racing) || (status == RaceTrackManager_RaceStatus.Testing) || (status == RaceTrackManager_RaceStatus.Finished))
            {
                LaneChangeDecisionCounter++;
                LaneChangeInterpolator += (float)gametime.ElapsedGameTime.TotalSeconds;
            }

            // No throttle unless the race is running
            if ((status != RaceTrackManager_RaceStatus.Racing) && (status != RaceTrackManager_RaceStatus.Testing) && (status != RaceTrackManager_RaceStatus.Finished))
            {
                Throttle = 0.0f;
                Steering = 0.0f;

                this.SetMinimumSpeed(-1.0f);
                this.SetTargetSpeedOverride(-1.0f);
                
                return;
            }

            // The interface pair must be updated first, because the track data, race-line index
            // and target speed below all use CurrentInterfaceNum and CurrentTarget.
            UpdateTrackPosition();

            // Update trackData right now, just in case
            TrackManager.GetTrackData(this.CurrentInterfaceNum, ref MyTransform, ref TrackData, ref I);

            // Maps the car's race line onto the matching node index at the current interface, and
            // that node supplies the target speed.
            TempRLN = CurrentTarget.GetMatchingRaceLineNodeIndex(CurrRLN);
            ComputeTargetSpeed(CurrentTarget.nodes[TempRLN]);

            
            // We are starting up, lets wait just a little bit more
            if (status == RaceTrackManager_RaceStatus.Empty || status == RaceTrackManager_RaceStatus.GetReady)
            {
                TargetSpeed = 0.0f;
            }
            else
            {
                //Reduce the speed of the car in the lead temporarily if the blocking mechanic is on, attempting to catch up
                TargetSpeed = this.CurrentTargetSpeed;
                // With this flag set, the race leader's target speed is halved, so 200 becomes
                // 100. Finishing halves it again, so a leader that has finished aims for 50.
                if (CarFactory.isSiraActive == true)
                {
                    if (TrackManager.getFirstPlace() == this)
                    {
                        TargetSpeed = TargetSpeed / 2.0f;
                    }
                }
            }
            if (FinishedRace == true)
            {
                TargetSpeed = TargetSpeed * 0.5f;
            }

            // The look-ahead distance grows with speed inside fixed limits: with ratio 0.5 and
            // limits 20 and 80, a speed of 100 looks 50 ahead, and a speed of 10 is raised to 20.
            float DistanceToPredict = MathHelper.Clamp(CurrentSpeed * PredictionSpeedRatio, MinPredictionDistance, MaxPredictionDistance);

            // The override point is used as given. Otherwise the road-ahead point blends the
            // previous and current race lines by the clamped lane-change fraction.
            Vector3 TargetedPosition = isTargetOverride == true ? TargetOverride : TrackManager.GetRoadAheadPoint(CurrentInterfaceNum, TempRLN, PrevRLN,
                MathHelper.Clamp(LaneChangeInterpolator / LaneChangeDuration, 0.0f, 1.0f), CurrentPosition,
                DistanceToPredict, ref mergeInProgress, 150.0f, ref mergeAheadDistance);
            VectorToTarget = TargetedPosition - CurrentPosition;

            // Only drive while the race is running
            if ((TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing) || (TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Testing) || (TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Finished))
            {
                // Update angle differences to determin if we are backwards
                ForwardVector2D.X = MyTransform.Forward.X;
                ForwardVector2D.Z = MyTransform.Forward.Z;
                ForwardVector2D.Normalize();

                VelocityVector2D.X = this.rigidbody.LinearVelocity.X;
                VelocityVector2D.Z = this.rigidbody.LinearVelocity.Z;
                Vector3 VelocityVector2DNorm = VelocityVector2D;
                VelocityVector2DNorm.Normalize();

                float forwardProcessTest = Vector3.Dot(ForwardVector2D, this.CurrentTargetLook2D);
                float velocityProcessTest = Vector3.Dot(VelocityVector2DNorm, this.CurrentTargetLook2D);

                // Speed below which the car counts as stalled: a quarter of the lower first-node
                // speed of the two interfaces, so 120 and 80 give 20.
                float recoveryRequiredSpeed = Math.Min(this.CurrentTarget.nodes[0].Speed, this.PreviousTarget.nodes[0].Speed) / 4.00f;

                // Entering recovery is considered only outside Recovery mode, with the gear
                // engaged and with neither speed override active.
                if (!(NavMode == GI_RaceDriverNavigationMode.Recovery) && GetGearStatus() == GI_RaceDriverController_GearStatus.Engaged && this.MinimumSpeed == -1.0f && this.TargetSpeedOverride == -1.0f)
                {
                    bool tryRecovery = false;
                    if (forwardProcessTest < 0.25881f) // if car is facing more than 75 degrees off of its target
                    {
                        tryRecovery = true;
                    }
                    else if (velocityProcessTest <= 0.0f) // if car is between (-90, -180) & (90,180) degrees off of its target
                    {
                        tryRecovery = true;
                    }
                    else if (CurrentSpeed <= recoveryRequiredSpeed && NavMode != GI_RaceDriverNavigationMode.SpeedAveraging) // if going slower than what we require, and we not working trying to speed average
                    {
                        tryRecovery = true;
                    }

                    if (tryRecovery)
                    {
                        ActivateRecoveryMode(true);
                        CrashTimer = 0.0f;
                    }
                }
                else if (NavMode == GI_RaceDriverNavigationMode.Recovery)
                {
                    //end recovery mode if we appear to be facing the right direction and going fast enough, 25% of the initial speed
                    //also end any recovery mode if speed setting override has happened since the request to recover
                    if (((forwardProcessTest >= 0.25881f && velocityProcessTest >= 0.0f) && (CurrentSpeed > recoveryRequiredSpeed)) || (this.MinimumSpeed != -1.0f || this.TargetSpeedOverride != -1.0f))
                    {
                        ActivateRecoveryMode(false);
                        CrashTimer = 0.0f;
                    }

                    // These use the Milliseconds component of the elapsed time, so each update
                    // adds under one second.
                    this.RecoveryTimer += gametime.ElapsedGameTime.Milliseconds / 1000.0f;
                    this.CrashTimer += gametime.ElapsedGameTime.Milliseconds / 1000.0f;

                    // CrashTimer is cleared whenever recovery starts or ends, so a reset is
                    // requested only after more than 3 seconds spent in recovery.
                    if (CrashTimer > 3.0f)
                    {
                        TrackManager.ResetCar(this.TrackManagerID);
                        CrashTimer = 0.0f;
                    }
                    // A reverse phase lasts 35% of RecoveryStepMaxDuration, so 0.7 s when the step
                    // is 2 s. A forward step that moves less than 5 units (25 squared) in a full
                    // step switches back to reverse.
                    if (this.RecoveryDriveMode == GI_RaceDriverRecoveryDriveMode.Reverse && RecoveryTimer > (RecoveryStepMaxDuration * 0.35f))
                    {
                        RecoveryDriveMode = GI_RaceDriverRecoveryDriveMode.Forward;
                        RecoveryTimer = 0.0f;
                        RecoveryStepStartPosition = MyTransform.Translation;
                    }
                    else if (RecoveryTimer > RecoveryStepMaxDuration)
                    {
                        if (((RecoveryStepStartPosition - MyTransform.Translation).LengthSquared() < 25f))
                        {
                            this.RecoveryDriveMode = GI_RaceDriverRecoveryDriveMode.Reverse;
                        }

                        RecoveryTimer = 0.0f;
                        RecoveryStepStartPosition = MyTransform.Translation;
                    }
                }

                if (NavMode == GI_RaceDriverNavigationMode.Recovery)
                {
                    if (this.RecoveryDriveMode == GI_RaceDriverRecoveryDriveMode.Reverse)
                    {
                        // Recovery uses fixed throttles: full reverse at -1, or 0.55 forward.
                        TargetSpeed = -25.0f;

                        blockingMechanicThrottle = 1.00f;
                        blockingMechanicThrottle = -blockingMechanicThrottle;
                        Throttle = blockingMechanicThrottle;
                    }
                    else
                    {
                        blockingMechanicThrottle = 0.55f;
                        Throttle = blockingMechanicThrottle;
                    }
                }
                else
                {
                    // Normal throttle is the target speed as a fraction of the car's maximum, so
                    // 100 against a maximum of 200 gives 0.5, with no clamping.
                    Throttle = blockingMechanicThrottle = TargetSpeed / carsystem.MaxSpeed;
                }
                // Any drop in throttle from the previous update counts as braking, including the
                // change between recovery phases.
                if (prevThrottle > Throttle)
                {
                    isBraking = true;
                }
                prevThrottle = Throttle;

                VectorToTarget.Y = 0.0f;
                VectorToTarget.Normalize();

                Vector3 Forwardout = new Vector3(MyTransform.Forward.X, 0.0f, MyTransform.Forward.Z);
                Forwardout.Normalize();
                // For unit vectors the cross product's length is the sine of the angle between
                // them. Multiplied by 7.5 and clamped, steering reaches full lock once the target
                // is about 7.7 degrees off the nose. The sign is taken from the cross product's Y.
                Vector3 crossout = Vector3.Cross(Forwardout, VectorToTarget);
                float steering = 0.0f;
              
                steering = crossout.Length() * 7.50f;
                if (crossout.Y > 0.0f)
                {
                    steering = -steering;
                }

                if (this.NavMode == GI_RaceDriverNavigationMode.Recovery)
                {
                    Steering = MathHelper.Clamp(steering, -1.0f, 1.0f);

                    // when reversing, strengthen and invert the steering
                    if (this.RecoveryDriveMode == GI_RaceDriverRecoveryDriveMode.Reverse)
                    {
                        Steering = MathHelper.Clamp(steering * 5.0f, -1.0f, 1.0f);
                        Steering = -Steering;
                    }
                    else
                    {
                        // Lerp with an amount of 1 returns its second argument, so Steering simply
                        // becomes the clamped value.
                        Steering = MathHelper.Lerp(Steering, MathHelper.Clamp(steering, -1.0f, 1.0f), 1.0f);
                    }
                }
                else
                {
                    float NewSteering = MathHelper.Lerp(Steering, MathHelper.Clamp(steering, -1.0f, 1.0f), 1.0f);
                    if (blockingMechanicApplied == true)
                    {
                        Steering = MathHelper.Clamp(steering, -1.0f, 1.0f);
                    }
                    else
                    {
                        Steering = NewSteering;
                    }
                }
                
                // SetNavigationMode does nothing while in Recovery, so this restores line
                // following only when recovery is not active.
                SetNavigationMode(GI_RaceDriverNavigationMode.LineFollowing);            

                PrevSpeed = TargetSpeed;

                // Both overrides are cleared after each driving update, so a caller's override
                // affects at most the next update.
                this.SetMinimumSpeed(-1.0f);
                this.SetTargetSpeedOverride(-1.0f);
            }
        }

        public override GI_RaceDriverNavigationMode GetNavigationMode()
        {
            return NavMode;
        }

        /// <summary>
        /// Recovery is sticky here: the mode can only be changed once Recovery has been left by
        /// other means.
        /// </summary>
        public void SetNavigationMode(GI_RaceDriverNavigationMode navMode)
        {
            if (NavMode == GI_RaceDriverNavigationMode.Recovery)
            {
                return;
            }

            NavMode = navMode;
        }

        public void SetHandBrakeOverride()
        {

        }

        public void SetMinimumSpeed(float speed)
        {
            MinimumSpeed = speed;
        }
        public void SetTargetSpeedOverride(float speed)
        {
            TargetSpeedOverride = speed;
        }

        public override GI_RaceDriverController_GearStatus GetGearStatus()
        {
            if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected)
            {
                return GI_RaceDriverController_GearStatus.Neutral;
            }

            RaceTrackManager_RaceStatus tempStatus = TrackManager.GetRaceStatus();

            //Still in prepare race state
            if (tempStatus == RaceTrackManager_RaceStatus.Empty ||
                tempStatus == RaceTrackManager_RaceStatus.GetReady ||
                tempStatus == RaceTrackManager_RaceStatus.MainMenu)
            {
                return GI_RaceDriverController_GearStatus.Neutral;
            }

            //we are moving backwards and want to go slowly
            if ((this.CurrentSpeed < 0.0f && this.TargetSpeed < 2.00))
            {
                return GI_RaceDriverController_GearStatus.Neutral;
            }


            return GI_RaceDriverController_GearStatus.Engaged;
        }

        public Vector3 GetVectorToTarget()
        {
            if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected)
            {
                return Vector3.Zero;
            }
            else
            {

                return VectorToTarget;
            }
        }

        public Vector3 GetCurrentPosition()
        {
            return ParentObject.World.Translation;
        }

        public override int GetCurrentTarget()
        {
            return CurrentInterfaceNum;
        }

        /// <summary>
        /// Wraps interface 0 to the last index, and returns -1 when disconnected.
        /// </summary>
        public int GetPreviousTarget()
        {
            if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected)
            {
                return -1;
            }
            else
            {
                if (CurrentInterfaceNum == 0)
                {
                    return TrackManager.TrackInterfaces.Count - 1; 
                }
                else
                {
                    return CurrentInterfaceNum - 1;
                }
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
        }
    }
}

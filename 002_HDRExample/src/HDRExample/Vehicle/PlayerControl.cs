/*
 * Drives a car from a human gamepad and keeps its place on the track. Each update first builds
 * vertical planes through the current and previous track interfaces. Crossing these planes moves
 * the interface indices forward or back and changes the lap count; otherwise the indices are found
 * again from the car's position. The car's flattened heading and velocity then switch recovery
 * mode on or off. Last, the update reads either session player one's input or the raw Player2 pad
 * into throttleInput, steeringInput and isBraking, which the getters return. TrackManager must be
 * fetched in OnSubmittedToManager before any update uses it.
 */
using System;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using BEPUVehiclePlugin;
using BEPUPlugin.Components;
using Microsoft.Xna.Framework;
using Indiefreaks.AceOnSteroids;
using GTAttack.Sessions;
using GTAttack.Logic;
using Microsoft.Xna.Framework.Input;

    /* 
     * A race driver controller hands the race driver information about the road, their position among other cars, their current speed, etc.
     * In exchange, they request from the controller the current throttle, braking, or steering values.
     */
namespace HDRExample.Vehicle
{
    /// <summary>
    /// Human-driven controller. It tracks track interfaces by plane crossings, counts laps,
    /// switches recovery mode and maps the gamepad to throttleInput and steeringInput.
    /// </summary>
    public class PlayerControl : RaceDriverAbstractController
    {
        //Controls the steering
        public float SteerSmoothing = 5.97f;

        /// <summary>
        /// Counts only updates where the race status is Racing, Testing or Finished. Recovery
        /// checks wait until it passes 250, so the first 250 counted updates never enter recovery.
        /// </summary>
        private int GameFrameCounter = 0;
        /// <summary>
        /// Private and never reassigned, so the low-speed recovery test always sees true.
        /// </summary>
        private bool ColliderEmpty = true;
        
        /// <summary>
        /// Rebuilt each update. The sign of DotCoordinate for the car's position tells which side
        /// of each interface the car is on.
        /// </summary>
        Microsoft.Xna.Framework.Plane CurrentTargetPlane;
        Microsoft.Xna.Framework.Plane PreviousTargetPlane;
        
        /// <summary>
        /// Player2 pad state from the last complete read, used to spot the B button going from down
        /// to up.
        /// </summary>
        private GamePadState previousinput;

        public PlayerControl()
            : base()
        {
            // Only split-screen games read the second pad, so the state is seeded only then.
            if (HDRGame.gameType == GameType.SplitScreen)
            {
                previousinput = GamePad.GetState(HDRGame.Player2);

            }
        }

        
        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            firstUpdate = false;

            // Lap tracking and recovery need more than two interfaces and both targets set.
            // Without them this block is skipped, but input is still read below.
            if ((TrackManager.TrackInterfaces.Count > 2) &&
                (CurrentTarget != null) && (PreviousTarget != null))
            {
                MyTransform = ParentObject.World;
                // Y is zeroed so the planes stand vertical and the car's height has no effect on
                // when a crossing counts.
                Vector3 CurrTargetNoY = CurrentTarget.Direction;
                CurrTargetNoY.Y = 0.0f;
                
                Vector3 PrevTargetNoY = PreviousTarget.Direction;
                PrevTargetNoY.Y = 0.0f;
                
                CurrTargetNoY.Normalize();
                PrevTargetNoY.Normalize();
                
                TrackManager.ConstructPlane(ref CurrTargetNoY, CurrentTarget.ParentObject.World.Translation, out CurrentTargetPlane);
                TrackManager.ConstructPlane(ref PrevTargetNoY, PreviousTarget.ParentObject.World.Translation, out PreviousTargetPlane);

                // Zero or positive means the car is on or past the current interface's plane, so
                // both targets move forward one.
                if (CurrentTargetPlane.DotCoordinate(MyTransform.Translation) >= 0.0f)
                {
                    // Passing interface 0 is a lap crossing. IncreaseLap's result gates a
                    // GetCompetitorInfo call whose return value is discarded.
                    if (CurrentInterfaceNum == 0)
                    {
                        if (TrackManager.IncreaseLap(TrackManagerID))
                        {
                            TrackManager.GetCompetitorInfo(TrackManagerID);
                        }
                    }

                    PreviousInterfaceNum = CurrentInterfaceNum;

                    CurrentInterfaceNum++;
                    // Wraps the index: with 5 interfaces, 4 becomes 5 and then 0.
                    if (CurrentInterfaceNum == TrackManager.TrackInterfaces.Count)
                    {
                        CurrentInterfaceNum = 0;
                    }

                    PreviousTarget = CurrentTarget;
                    CurrentTarget = TrackManager.GetInterface(CurrentInterfaceNum);

                    CurrentTargetLook2D.X = CurrentTarget.Direction.X;
                    CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;
                    CurrentTargetLook2D.Normalize();
                }
                else if (PreviousTargetPlane.DotCoordinate(MyTransform.Translation) < 0.0f)
                {
                    if (PreviousInterfaceNum == 0)
                    {
                        TrackManager.DecreaseLap(TrackManagerID);
                    }

                    CurrentInterfaceNum = PreviousInterfaceNum;

                    if (PreviousInterfaceNum == 0)
                    {
                        // Wraps backward: with 5 interfaces, a previous index of 0 becomes 4.
                        PreviousInterfaceNum = TrackManager.TrackInterfaces.Count - 1;
                    }
                    else
                    {
                        PreviousInterfaceNum--;
                    }

                    CurrentTarget = PreviousTarget;
                    PreviousTarget = TrackManager.GetInterface(PreviousInterfaceNum);


                    CurrentTargetLook2D.X = CurrentTarget.Direction.X;
                    CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;
                    CurrentTargetLook2D.Normalize();
                }
                else
                {
                    Vector3 ThisCarPos = MyTransform.Translation;
                    // Between the two planes the index is looked up from the position. A result of
                    // -1, or the same index, leaves the targets unchanged.
                    int InterfaceNum = TrackManager.GetInterface(ref ThisCarPos);
                    
                    if ((InterfaceNum > -1) && (InterfaceNum != CurrentInterfaceNum))
                    {
                        CurrentInterfaceNum = InterfaceNum;

                        // If the found index is 0, the previous index becomes -1 and then
                        // GetInterfaceCount() - 1.
                        PreviousInterfaceNum = CurrentInterfaceNum - 1;
                        if (PreviousInterfaceNum < 0)
                        {
                            PreviousInterfaceNum = TrackManager.GetInterfaceCount() - 1;
                        }
                        
                        CurrentTarget = TrackManager.GetInterface(CurrentInterfaceNum);
                        PreviousTarget= TrackManager.GetInterface(PreviousInterfaceNum);

                        CurrentTargetLook2D.X = CurrentTarget.Direction.X;
                        CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;
                        // Only this branch clears Y before normalizing; the other branches leave Y
                        // as it was.
                        CurrentTargetLook2D.Y = 0.0f;
                        CurrentTargetLook2D.Normalize();
                    }
                }

                //Get current racelane
                CurrRLN = TrackManager.GetClosestRaceLine(CurrentInterfaceNum, MyTransform.Translation);

                ForwardVector2D.X = MyTransform.Forward.X;
                ForwardVector2D.Z = MyTransform.Forward.Z;
                ForwardVector2D.Normalize();

                VelocityVector2D.X = rigidbody.LinearVelocity.X;
                VelocityVector2D.Z = rigidbody.LinearVelocity.Z;
                // At rest this becomes NaN, so VelocityDot compares false in every test below.
                VelocityVector2D.Normalize();
                
                // GetCurrentMPH scales velocity length by 3.5, and this divides by 3.6. A length
                // of 10 gives 35 and then about 9.72, which is compared with MinTargetSpeed.
                float VelocityMPS = GetCurrentMPH() / 3.6f;

                float ForwardDot = Vector3.Dot(ForwardVector2D, CurrentTargetLook2D);
                float VelocityDot = Vector3.Dot(VelocityVector2D, CurrentTargetLook2D);

                // A third of the lower Speed0 of the two interfaces. For Speed0 values of 90 and
                // 60, this gives 20.
                float MinTargetSpeed = MathHelper.Min(CurrentTarget.Speed0,
                    PreviousTarget.Speed0) / 3.0f;

                if (TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing
                    || TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Testing
                    || TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Finished)
                {
                    ++GameFrameCounter;
                }
                if ((NavMode == GI_RaceDriverNavigationMode.Driving) && (GetGearStatus() == GI_RaceDriverController_GearStatus.Engaged)
                    && (GameFrameCounter > 250))
                {
                    
                    // Recovery starts if any test fails. The tests are a heading more than about
                    // 75 degrees off the target direction (0.25881 is cos 75°), a velocity not
                    // pointing toward it, or a speed at or below MinTargetSpeed.
                    bool ActivateRecovery = false;

                    //http://en.wikipedia.org/wiki/Dot_product
                    //(A dot B) == |a|*|b| cos0.
                    //When the dot product between two vectors is zero, two vectors are cardoniately perpendicular(90 degrees between them).
                    //Returned value is a number between -1 and 1, close to 1 means that they are 
                    //cardoniately parallel(in the same direction) somewhat, close to -1 both vectors are 
                    //anti-cardoniately parallel, which means that they are going opposite directions.
                   

                    //If current navmode == driving
                    if (ForwardDot < 0.25881f) //75 degrees
                    {
                        ActivateRecovery = true;
                    }
                    //somewhat facing another directions, not speeding up
                    else if (VelocityDot <= 0.0f)
                    {
                         ActivateRecovery = true;
                    }
                    //on track or not, still travelling at below MinTargetSpeed/3
                    else if ((ColliderEmpty == true) && (VelocityMPS <= MinTargetSpeed))
                    {
                        ActivateRecovery = true;
                    }
                    if (ActivateRecovery)
                    {
                            ActivateRecoveryMode(true);
                            CrashTimer = 0.0f;
                    }
                }
                else if (NavMode == GI_RaceDriverNavigationMode.Recovery)
                {
                    // Leaving recovery needs all three tests to pass at once. CrashTimer is reset
                    // both on entry and on exit, and it adds elapsed milliseconds as seconds while
                    // recovery lasts.
                    if ((ForwardDot >= 0.25881f) && (VelocityDot >= 0.0f) && (VelocityMPS > MinTargetSpeed))
                    {
                        ActivateRecoveryMode(false);
                        CrashTimer = 0.0f;
                    }

                    CrashTimer = CrashTimer + ((gametime.ElapsedGameTime.Milliseconds) / 1000.0f);
                }
            }

            // Tries again to find the vehicle if OnAddedToParentObject found none. Without a
            // BEPUVehicle the update stops here, before any input is read.
            if (MyCar == null)
            {
                MyCar = ParentObject.Components.GetComponent<BEPUVehicle>(false);
                if (MyCar == null) { return; }

                MyCar.ReleaseBrake();
            }

            // Cleared every update; only the brake-trigger branches set it again.
            isBraking = false;

            if ((TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing
                || TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Testing
                || TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Finished)
                && GetGearStatus() == GI_RaceDriverController_GearStatus.Engaged)
            {
 
                // Uses session player one unless this is split screen and the car's game manager
                // ID is not 0. In that case it reads the Player2 pad.
                if (HDRGame.gameType != GameType.SplitScreen || (HDRGame.gameType == GameType.SplitScreen
                    && TrackManager.GetCompetitorInfo(TrackManagerID).GetGameManagerID() == 0))
                {
                    GTAttack.Input.PlayerInput input = (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null) ? SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input : null;
                    // With no identified player, this returns before throttleInput and
                    // steeringInput are assigned, so they keep last update's values.
                    if (input == null) return;
                    // Releasing B resets the car when canreset allows. On that update
                    // throttleInput keeps its old value, but steering is still read.
                    if (input.Buttons.B.IsReleased && canreset)
                    {
                        TrackManager.ResetCar(TrackManagerID);
                    }
                    else
                    {
                        // breaking needs to be smoother
                        if ((((IsControlsInverted) ? input.Triggers.RightTrigger : input.Triggers.LeftTrigger) > 0.1f))
                        {
                            throttleInput = IsControlsInverted ? -input.Triggers.RightTrigger : -input.Triggers.LeftTrigger;
                            isBraking = true;
                        }
                        else if ((((IsControlsInverted) ? input.Triggers.LeftTrigger : input.Triggers.RightTrigger) > 0.1f))
                        {
                            MyCar.ReleaseBrake();
                            throttleInput = IsControlsInverted ? input.Triggers.LeftTrigger : input.Triggers.RightTrigger;
                        }
                        else
                        {
                            MyCar.ReleaseBrake();
                            // Both triggers at 0.1 or below give zero throttle.
                            throttleInput = 0;
                        }
                    }

                    steeringInput = IsControlsInverted ? -input.ThumbSticks.LeftStick.X : input.ThumbSticks.LeftStick.X;

                }
                else
                {
                    GamePadState state = GamePad.GetState(HDRGame.Player2);

                    // A disconnected pad returns early: throttleInput, steeringInput and
                    // previousinput keep their old values.
                    if (!state.IsConnected)
                    {
                        return;
                    }

                    // A reset needs B down on the last read and up now, which is a release edge.
                    if (previousinput.IsButtonDown(Buttons.B) && state.IsButtonUp(Buttons.B) && canreset)
                    {
                        TrackManager.ResetCar(TrackManagerID);
                    }
                    else
                    {

                        // breaking needs to be smoother
                        if ((((IsControlsInverted) ? state.Triggers.Right : state.Triggers.Left) > 0.1f))
                        {
                            throttleInput = IsControlsInverted ? -state.Triggers.Right : -state.Triggers.Left;
                            isBraking = true;
                        }
                        else if ((((IsControlsInverted) ? state.Triggers.Left : state.Triggers.Right) > 0.1f))
                        {
                            MyCar.ReleaseBrake();
                            throttleInput = IsControlsInverted ? state.Triggers.Left : state.Triggers.Right;
                        }
                        else
                        {
                            MyCar.ReleaseBrake();
                            throttleInput = 0;
                        }
                    }

                    steeringInput = IsControlsInverted ? -state.ThumbSticks.Left.X : state.ThumbSticks.Left.X;

                    // Saved only after a full read from a connected pad.
                    previousinput = state;

                }
            }
            else
            {
                // Outside a running race, or with the gear not engaged, both inputs are zeroed so
                // the car gets no commands.
                steeringInput = 0.0f;
                throttleInput = 0.0f;
            }
        }

        public override float GetCurrentMPH()
        {
            // Velocity length times 3.5; a length of 20 returns 70.
            return rigidbody.LinearVelocity.Length() * 3.5f;
        }

        public override GI_RaceDriverController_GearStatus GetGearStatus()
        {
            // Returns Neutral when the controller is disconnected or the race is in DriversLost or
            // GetReady. In every other case it returns Engaged, which OnUpdate needs before it
            // reads input.
            if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) return GI_RaceDriverController_GearStatus.Neutral;

            RaceTrackManager_RaceStatus currentStatus = TrackManager.GetRaceStatus();
            if (currentStatus == RaceTrackManager_RaceStatus.DriversLost || currentStatus == RaceTrackManager_RaceStatus.GetReady) return GI_RaceDriverController_GearStatus.Neutral;

            return GI_RaceDriverController_GearStatus.Engaged;
        }

        public override int GetCurrentRaceLine()
        {
            return CurrRLN;
        }

        public override int GetCurrentTarget()
        {
            return CurrentInterfaceNum;
        }

        public override GI_RaceDriverNavigationMode GetNavigationMode()
        {
            return NavMode;
        }

        public override float GetSteering()
        {
            return steeringInput;
        }

        public override float GetThrottle()
        {
            return throttleInput;
        }

        public override bool IsActive()
        {
            return Active;
        }

        public override bool IsBraking()
        {
            return isBraking;
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            // Cached early; OnUpdate looks again while MyCar is null.
            MyCar = ParentObject.Components.GetComponent<BEPUVehicle>(false);
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            // TrackManager is fetched only when the component is submitted to an object manager.
            // OnUpdate uses TrackManager freely, so that submission has to come first.
            if (manager is IObjectManager)
            {
                TrackManager = GTAttack.Core.Application.Instance.ActiveGameState.SunBurn.GetManager<TrackManager>(true);
            }
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is IObjectManager)
            {
                // State is cleared only when the component is removed from an object manager, not
                // from other managers.
                ClearMemory();
            }
        }


    }
}

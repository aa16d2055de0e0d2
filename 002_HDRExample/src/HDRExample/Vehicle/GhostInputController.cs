using System.CodeDom;
using System.Linq;
using GTAttack.Core;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Shadows;


using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using GTAttack.Logic;
using HDRExample.LiveSessions.Live;

using SynapseGaming.LightingSystem.Components;
using BEPUphysics;
using BEPUphysics.Collidables;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUphysics.Entities;
using SynapseGaming.LightingSystem.Lights;
using BEPUVehiclePlugin;


namespace HDRExample.Vehicle
{
	/// <summary>
	/// Drives a car from stick and trigger values passed to SetInput, while keeping the
	/// current/previous track interface pair in step with the car so laps and progress follow it.
	/// </summary>
	class GhostInputController : RaceDriverAbstractController
	{
		public float SteerSmoothing = 5.97f;

		private bool ColliderEmpty = true;

		/// <summary>
		/// Number of frames counted while the race is running
		/// </summary>
		private int GameFrameCounter = 0;

		private Plane CurrentTargetPlane;
		private Plane PreviousTargetPlane;

		private GamePlayNetworkManager networkmanager;

		private float Steering;

		private float Throttle;

		private int lasttimeupdate = 0;

		private float XLeft;
		private float LTrigger;
		private float RTrigger;

		//=========================//        Methods: ExInputController         //=========================//

        public override float GetCurrentMPH()
        {
            // Linear speed scaled by 3.5. OnUpdate divides this by 3.6 before comparing with
            // waypoint speeds, so 10 units/s reports 35 here and becomes about 9.72 there.
            return rigidbody.LinearVelocity.Length() * 3.5f;
        }

        /// <summary>
		/// Update the controller, including navigation computations and actual vehicle control commands
		/// </summary>
		/// <param name="gametime">Time elapsed since the previous game frame</param>
		public override void OnUpdate(GameTime gametime)
		{
			base.OnUpdate(gametime);

			firstUpdate = false;

			//Ensure course info retrieved from track manager interface
			if( TrackManager.TrackInterfaces.Count > 2 && CurrentTarget != null && PreviousTarget != null )
			{
				//Update world matrix once per frame to minimize processing
				MyTransform = ParentObject.World;


				//Extract target waypoint location and direction
				Vector3 currTargetDir = CurrentTarget.Direction;
				// Y is dropped so each waypoint plane depends only on horizontal direction and the
				// car's height does not change which side it is on.
				currTargetDir.Y = 0;

				Vector3 prevTargetDir = PreviousTarget.Direction;
				prevTargetDir.Y = 0;
			      
				currTargetDir.Normalize();
				prevTargetDir.Normalize();

				// The checks below treat a non-negative distance from the current plane as
				// crossed, and a negative distance from the previous plane as having fallen back
				// behind it.
				TrackManager.ConstructPlane(ref currTargetDir, CurrentTarget.ParentObject.World.Translation, out CurrentTargetPlane);
				TrackManager.ConstructPlane(ref prevTargetDir, PreviousTarget.ParentObject.World.Translation, out PreviousTargetPlane);

				//Determine if vehicle has progressed to the next waypoint along the track
				if( CurrentTargetPlane.DotCoordinate(MyTransform.Translation) >= 0)
				{
					//Vehicle has progressed to next track target
					//Need to adjust lap if at start
					if( CurrentInterfaceNum == 0 && TrackManager.IncreaseLap(TrackManagerID))
                    {
						TrackManager.GetCompetitorInfo(TrackManagerID);
                    }

					// Must be saved before the increment, or previous and current would end up on
					// the same index.
					PreviousInterfaceNum = CurrentInterfaceNum;

					//Update all targets so that we are the furthest along in the race
					CurrentInterfaceNum++;
					// Wraps so the index stays in [0, Count); passing the last interface leads
					// back to interface 0.
					if( CurrentInterfaceNum == TrackManager.TrackInterfaces.Count )
						CurrentInterfaceNum = 0;

					PreviousTarget = CurrentTarget;
					CurrentTarget = TrackManager.GetInterface(CurrentInterfaceNum);

					CurrentTargetLook2D.X = CurrentTarget.Direction.X;
					CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;

					CurrentTargetLook2D.Normalize();
				}
				else if (PreviousTargetPlane.DotCoordinate(MyTransform.Translation) < 0)
                {
					//Driver vehicle has progressed to previous track target
					if (PreviousInterfaceNum == 0)
					{
						//Need to adjust lap
						TrackManager.DecreaseLap(TrackManagerID);
					}

					// Steps the pair back by one. Previous wraps from 0 to Count - 1; with 10
					// interfaces, previous 0 becomes 9.
					CurrentInterfaceNum = PreviousInterfaceNum;
					PreviousInterfaceNum = PreviousInterfaceNum == 0 ? 
						TrackManager.TrackInterfaces.Count - 1 : PreviousInterfaceNum - 1;
					
					CurrentTarget = PreviousTarget;
					PreviousTarget = TrackManager.GetInterface(PreviousInterfaceNum);

					CurrentTargetLook2D.X = CurrentTarget.Direction.X;
					CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;

					CurrentTargetLook2D.Normalize();
				}
				else
				{
					//Update track targets if closer to another target than current two targets
					Vector3 position = MyTransform.Translation;
					int newTarget = TrackManager.GetInterface(ref position);


					// A result of -1 means no interface was found and the current pair is kept.
					if (newTarget > -1 && newTarget != CurrentInterfaceNum)
					{
						CurrentInterfaceNum = newTarget;

						PreviousInterfaceNum = CurrentInterfaceNum - 1;
						if (PreviousInterfaceNum < 0)
						{
							PreviousInterfaceNum = TrackManager.GetInterfaceCount() - 1;
						}

						CurrentTarget = TrackManager.GetInterface(CurrentInterfaceNum);
						PreviousTarget = TrackManager.GetInterface(PreviousInterfaceNum);

						CurrentTargetLook2D.X = CurrentTarget.Direction.X;
						CurrentTargetLook2D.Z = CurrentTarget.Direction.Z;
						CurrentTargetLook2D.Y = 0;

						CurrentTargetLook2D.Normalize();

						CurrRLN = TrackManager.GetClosestRaceLine(CurrentInterfaceNum, MyTransform.Translation);
					}
				}

				ForwardVector2D.X = MyTransform.Forward.X;
				ForwardVector2D.Z = MyTransform.Forward.Z;
				ForwardVector2D.Normalize();

				VelocityVector2D.X = rigidbody.LinearVelocity.X;
				VelocityVector2D.Z = rigidbody.LinearVelocity.Z;
				VelocityVector2D.Normalize();

				float currentMPHConvert = GetCurrentMPH() / 3.6f;

				//Calculate the angle formed between driver car's velocity and current target waypoint
				float forwardDot = Vector3.Dot(ForwardVector2D, CurrentTargetLook2D);
				float velocityDot = Vector3.Dot(VelocityVector2D, CurrentTargetLook2D);
				

				// The slower of the two waypoints, divided by 3. With Speed0 values of 90 and 60
				// the target is 20.
				float targetSpeed = MathHelper.Min(CurrentTarget.Speed0, PreviousTarget.Speed0) / 3f;

				if (TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing ||
					TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Testing ||
					TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Finished)
				{
					// Only counts while racing, testing or finished, so recovery checks begin
					// after 250 such frames.
					GameFrameCounter++;
				}

				//Default to racing mode, and periodically check status to determine whether the car needs to Recover
				if (NavMode == GI_RaceDriverNavigationMode.Racing && GetGearStatus() == GI_RaceDriverController_GearStatus.Engaged &&
					GameFrameCounter > 250)
				{
					bool shouldRecover = false;

					//Apply recovery mode if the vehicle is not pointed mostly in the same direction as the current target
					//Or the turning point target
					//Or if the speed calculated is too slow and there's no collision in the AI
  					if (forwardDot < 0.25881)
					{
						shouldRecover = true;
					}
					else if (velocityDot <= 0.0)
					{
						shouldRecover = true;
					}
					else if (ColliderEmpty && currentMPHConvert <= targetSpeed)
					{
						shouldRecover = true;
					}

					if (shouldRecover)
					{
						ActivateRecoveryMode(true);
						// Restarted on entry so CrashTimer measures time spent in recovery.
						CrashTimer = 0f; // Restart timer
					}
				}
				else if (NavMode == GI_RaceDriverNavigationMode.Recovery)
				{
					//Return back to original course?
					if (forwardDot >= 0.25881 && velocityDot >= 0.0 && currentMPHConvert > targetSpeed)
					{
						ActivateRecoveryMode(false);
						CrashTimer = 0f; // Restart timer.
					}
					// Milliseconds is only the millisecond part of the TimeSpan (0 to 999), not
					// the whole elapsed time.
					CrashTimer += gametime.ElapsedGameTime.Milliseconds / 1000.0f;
				}

				// Apply brakes if necessary
				isBraking = false;

				//Apply throttle or brake
				if (TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing ||
					TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Testing ||
					TrackManager.GetRaceStatus() == RaceTrackManager_RaceStatus.Finished)
				{
					if (GetGearStatus() == GI_RaceDriverController_GearStatus.Engaged)
					{
						// Triggers below 0.1 are ignored. The brake trigger is tested first, so it
						// wins when both are held. Inverted controls swap the triggers and mirror
						// steering.
						if ((IsControlsInverted ? RTrigger : LTrigger) > 0.1f)
						{
							// Braking is sent as negative throttle.
							Throttle = IsControlsInverted ? -RTrigger : -LTrigger;
							isBraking = true;
						
						}
						else if ((IsControlsInverted ? LTrigger : RTrigger) > 0.1f)
						{
							//Throttle
							MyCar.ReleaseBrake();
							Throttle = IsControlsInverted ? LTrigger : RTrigger;
						}
						else
						{
							//Not pressing anything
							MyCar.ReleaseBrake();
							Throttle = 0;
						}

						Steering = IsControlsInverted ? -XLeft : XLeft;
						// Returning here keeps the input. Any other status or gear falls through
						// and zeroes steering and throttle.
						return;
					}
				}
				
				Steering = 0;
				Throttle = 0;
			}
		}

        public override GI_RaceDriverController_GearStatus GetGearStatus()
        {
			// A disconnected car always stays in neutral, whatever the race status.
			if(ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected)
				return GI_RaceDriverController_GearStatus.Neutral;

            switch (this.TrackManager.GetRaceStatus())
            {
                // Neutral before the start. Every other status engages the gear.
                case RaceTrackManager_RaceStatus.Predrive:
                case RaceTrackManager_RaceStatus.GetReady:
                    return GI_RaceDriverController_GearStatus.Neutral;
            }
            return GI_RaceDriverController_GearStatus.Engaged;
        }

		/// <summary>
		/// Get index of the current race line
		/// </summary>
		public override int GetCurrentRaceLine()
		{
			return CurrRLN;
		}

		/// <summary>
		/// Get index of the current target
		/// </summary>
		/// <returns></returns>
		public override int GetCurrentTarget()
		{
			return CurrentInterfaceNum;
		}

		public override GI_RaceDriverNavigationMode GetNavigationMode()
		{
			return NavMode;
		}

		/// <summary>
		/// Get the steering control value
		/// </summary>
		public override float GetSteering()
		{
			return Steering;
		}
		/// <summary>
		/// Get the throttle control value
		/// </summary>
		public override float GetThrottle()
		{
			return Throttle;
		}

		/// <summary>
		/// Information on whether controller is actively processing/controlling commands
		/// </summary>
		/// <returns>True if controller is processing, otherwise False</returns>
		public override bool IsActive()
		{
			return Active;
		}

		/// <summary>
		/// Return a bool true if we are braking.
		/// </summary>
		public override bool IsBraking()
		{
			return isBraking;
		}

		public void SetInput(NetInput inp, int time)
		{
			// Input stamped no newer than the last applied one is dropped, so duplicate or late
			// packets cannot overwrite newer input. Since the field starts at 0, a time of 0 or
			// less is never applied.
			if (time > lasttimeupdate)
			{
				lasttimeupdate = time;
				XLeft = inp.leftX;
				LTrigger = inp.lefttrigger;
				RTrigger = inp.righttrigger;
			}
		}


		/// <summary>
		/// Component added in the Scene
		/// </summary>
		public override void OnAddedToParentObject()
		{
			base.OnAddedToParentObject();

			MyCar = ParentObject.Components.GetComponent<BEPUVehicle>(false);

			networkmanager =
				Application.SunBurn.GetManager<GamePlayNetworkManager>(true);
		}

		public override void OnSubmittedToManager(IManagerService manager)
		{
			base.OnSubmittedToManager(manager);

			if (manager is IObjectManager)
			{
				// Only fetched once the component reaches the object manager.
				TrackManager = Application.Instance.ActiveGameState.SunBurn.GetManager<TrackManager>(true);
			}
		}

		public override void OnRemovedFromManager(IManagerService manager)
		{
			base.OnRemovedFromManager(manager);

			if (manager is IObjectManager)
			{
				// Cleared only on removal from the object manager, matching where the track
				// manager was fetched.
				ClearMemory();
			}
		}
	}
	/// <summary>
	/// Car box trigger that reports the front threat region.
	/// </summary>
	class FrontTrigger : CarBoxTrigger
	{
		public FrontTrigger()
			: base()
		{
			ColliderRegion = ThreatRegion.Front;
		}
	}
}

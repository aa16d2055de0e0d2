/*
 * Runs a lap race around a closed loop of TrackInterface checkpoints. Start spawns the player, AI,
 * split-screen or network cars on the scene's starting grid and fills Competitors. Update then
 * measures each car's distance along the loop every frame, re-sorts Competitors by that distance
 * while racing, and rewrites each controller's manager ID to its new list index. The lap, reset
 * and score calls take those list indexes as ids, so an id only holds until the next Update
 * reorders the list. Race flow runs from a GetReady countdown through Racing to Finished, where
 * ResolveRaceResults ranks everyone by distance in Battle style and by EliminationPoints
 * otherwise. Geometry helpers give the AI wall planes, race-line neighbours and look-ahead points,
 * and the collision-group lists feed CreateCollisionRules, which Clear undoes.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using BEPUphysics.CollisionRuleManagement;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using BEPUPlugin;
using System.Xml.Serialization;
using BEPUVehiclePlugin;
using SynapseGaming.LightingSystem.Rendering;
using BEPUphysics.Collidables;
using HDRExample.LiveSessions.Live;
using Indiefreaks.AceOnSteroids;
#endregion

namespace HDRExample.Vehicle
{
	/// <summary>
	/// Tracks the status of a race.
	/// </summary>
	[XmlInclude(typeof(TrackInterface))]
	public class TrackManager : IUpdatableManager, IManagerService, IManager, IUnloadable
	{
        #region Fields
		int _ManagerProcessOrder = 100;
        //Used to prediction amounts for the AI.
        public float MinTrackPrediction = 10f;
        public float MaxTrackPrediction = 50f;
        public float Prediction_SpeedRatio = .3f;
        
        /// <summary>
        /// The length, in seconds, of the GetReady state (for the countdown timer).
        /// </summary>
        public float GetReadyTimeDuration = 5f;
        /// <summary>
        /// The number of laps required to complete the race.
        /// </summary>
        int LapCount = 2;
        /// <summary>
        /// A collection of the TrackInterface objects associated with this race track.
        /// </summary>
        public List<TrackInterface> TrackInterfaces = new List<TrackInterface>();
        /// <summary>
        /// The collection of racers that are competing in this race.
        /// </summary>
        public List<GI_RaceTrackManager_Competitor> Competitors = new List<GI_RaceTrackManager_Competitor>();
        /// <summary>
        /// The current status of this race track.
        /// </summary>
        RaceTrackManager_RaceStatus RaceStatus = RaceTrackManager_RaceStatus.MainMenu;

        /// <summary>
        /// Car triggers registered through AddCarGroup, in registration order. getOtherController
        /// searches them and cullTriggers filters them.
        /// </summary>
        public List<CarTrigger> cartriggers = new List<CarTrigger>();
        /// <summary>
        /// Collision groups of the triggers added by AddCarGroup, gathered for CreateCollisionRules
        /// and released by Clear. An entry is appended only when a new trigger is added, and
        /// cullTriggers leaves this list as it is.
        /// </summary>
        List<CollisionGroup> cargroups = new List<CollisionGroup>();

		/// <summary>
		/// Sensor triggers registered through AddAITrigger; their groups go into sensorgroups for
		/// the collision rule setup.
		/// </summary>
		public List<CarTriggerBase> carSensors = new List<CarTriggerBase>();
		List<CollisionGroup> sensorgroups = new List<CollisionGroup>();

        /// <summary>
        /// Starts true and is set false by Start. The flag only stops CurrentLapTime from growing
        /// in Update; distances, sorting and the countdown keep running while paused.
        /// </summary>
        private bool _RacePaused = true;
        public bool RacePaused
        {
            get { return _RacePaused; }
            // Writes go through PauseRace rather than straight to the field.
            set { PauseRace(value); }
        }

        /// <summary>
        /// Scratch vectors overwritten on every call of GetInterface and GetTrackData. Their values
        /// mean nothing between calls, and the two methods must not run at the same time on one
        /// manager.
        /// </summary>
        Vector3 frontNormal = Vector3.Zero;
        Vector3 backNormal = Vector3.Zero;
        Vector3 leftEdge = Vector3.Zero;
        Vector3 rightEdge = Vector3.Zero;
        Vector3 leftNormal = Vector3.Zero;
        Vector3 rightNormal = Vector3.Zero;

        /// <summary>
        /// Kept in a field because Vector3.Cross takes its arguments by ref, which needs a variable
        /// rather than the Vector3.Up property.
        /// </summary>
        Vector3 UP = Vector3.Up;

        /// <summary>
        /// Length of one lap in world units, set by CalculateTrackLength. It is zero until then,
        /// and stays zero for a track with fewer than two interfaces.
        /// </summary>
        private float TrackLength = 0.0f;
        /// <summary>
        /// Read by ResolveRaceResults as the best lap given to AI cars that finished without a
        /// recorded lap time.
        /// </summary>
        private float TrackQualifyingTime = 0.0f;
        /// <summary>
        /// Seconds spent in MainMenu or GetReady. Start, RestartElimination and the switch to
        /// Racing set it back to zero.
        /// </summary>
        private float PreRaceTimer = 0.0f;

        /// <summary>
        /// Seconds since the countdown began. Update keeps adding to it after the race starts, so
        /// GetRaceCountdown reaches zero and then goes negative during Racing.
        /// </summary>
        public float GetReadyTimer=0;

        /// <summary>
        /// Physics vehicles of the local players, set by Start. PlayerCar2 stays null outside
        /// split-screen.
        /// </summary>
        public BEPUVehicle PlayerCar = null;
        public BEPUVehicle PlayerCar2 = null;

        /// <summary>
        /// Competitor entries of the local players. Because these hold references, they follow
        /// their competitor when Update re-sorts the list.
        /// </summary>
        public GI_RaceTrackManager_Competitor PlayerCompetitor = null;
        public GI_RaceTrackManager_Competitor PlayerCompetitor2 = null;
        /// <summary>
        /// Hull collision groups added through AddCarHull, with no duplicates.
        /// </summary>
        List<CollisionGroup> carhullgroups = new List<CollisionGroup>();
        /// <summary>
        /// Retirements counted by RetireFromRace. In Elimination style, Update ends a round when
        /// this reaches Competitors.Count - 1.
        /// </summary>
        int RetiredCount = 0;
        private GamePlayNetworkManager networkmanager;

        /// <summary>
        /// Scratch planes built by GetInterface for each segment it tests.
        /// </summary>
        Plane backPlane;
        Plane frontPlane;
        Plane leftPlane;
        Plane rightPlane;

        /// <summary>
        /// Entity group named StartingGrid found by Start. RestartElimination reads its entities by
        /// competitor index, so it needs at least as many entities as there are competitors.
        /// </summary>
        ISceneEntityGroup StartingGrid;

        /// <summary>
        /// Set when an elimination round is won but the match goes on. While it is set, Update
        /// counts restartcount down in milliseconds and then calls RestartElimination.
        /// </summary>
        bool restartelimination = false;
        int restartcount = 0;

        /// <summary>
        /// Track collision group from AddTrackGroup. CreateCollisionRules and Clear both pair it
        /// with every other set, so it must be set before either runs.
        /// </summary>
        CollisionGroup trackgroup;
#endregion

        /// <summary>
        /// Takes the graphics device service from the SunBurn core singleton, so that system must
        /// exist before a manager is built.
        /// </summary>
        public TrackManager(IManagerServiceProvider sceneinterface)
        {
            GraphicsDeviceManager = SunBurnCoreSystem.Instance.GraphicsDeviceManager;
            OwnerSceneInterface = sceneinterface;
        }

		#region Properties

        public Type ManagerType
        {
            get { return typeof( TrackManager); }
        }

        public int ManagerProcessOrder
        {
            get
            {
                return _ManagerProcessOrder;
            }
            set
            {
                _ManagerProcessOrder = value;
            }
        }

        public IGraphicsDeviceService GraphicsDeviceManager
        {
            get;
            private set;
        }

        public IManagerServiceProvider OwnerSceneInterface
        {
            get;
            private set;
        }

        public bool IsActive
        {
            get;
            set;
        }
		#endregion
		#region Methods


        /// <summary>
        /// Builds the field for a new race. It appends to Competitors and registers triggers
        /// without clearing them first, so Clear or Unload has to run before a second Start. Track
        /// interfaces must already be submitted, and the scene must hold a StartingGrid group with
        /// enough entities for every car.
        /// </summary>
        public void Start( Scene scene, int laps )
        {
            // The race manager hands out one competitor object per slot index; Start fills in the
            // controller and card component of each object.
            RaceManager racemanager = OwnerSceneInterface.GetManager<RaceManager>(true);

            Dictionary<CarType, bool> cars = null;

            // Only modes without network or split-screen players get AI opponents, so only they
            // need the car-type bookkeeping.
            if ((HDRGame.gameType) != GameType.Live
                && HDRGame.gameType != GameType.SplitScreen)
            {
                cars = new Dictionary<CarType, bool>();
                // Marks all six car types as free. The AI loop below flags each pick so that the
                // three opponents get different types.
                for (int i = 0; i < 6; ++i)
                {
                    cars.Add((CarType)i, false);
                }
            }
            RetiredCount = 0;
            PreRaceTimer = 0.0f;
            GetReadyTimer = 0f;
            // Goes through PauseRace, so the race is unpaused before the countdown starts.
            RacePaused = false;

            // Recomputes the cumulative interface distances that Update measures cars against.
            // Without this call, distances would reflect an older interface list.
            CalculateTrackLength();


            LapCount = laps;

            // From here Update runs the countdown and switches to Racing after
            // GetReadyTimeDuration seconds.
            RaceStatus = RaceTrackManager_RaceStatus.GetReady;

            CarProperties playerProperties = new CarProperties();
            CarProperties aiProperties = new CarProperties();
            CarProperties ghostProperties = new CarProperties();
            CarProperties player2Properties = new CarProperties();
            playerProperties.car = (HDRGame.Car);
            playerProperties.controller = ControllerType.Player;
            if (HDRGame.gameType == GameType.SplitScreen)
            {
                player2Properties.car = HDRGame.Car2;
                player2Properties.controller = ControllerType.Player2;
            }

            // QuickRace and Career fill aiProperties for opponents. The other modes fill
            // ghostProperties, which the Live branch uses for remote cars.
            if (HDRGame.gameType == GameType.QuickRace || HDRGame.gameType==GameType.Career)
            {
                aiProperties.car = CarType.Atilog;
                aiProperties.controller = ControllerType.AI;
            }
            else
            {
                ghostProperties.car = CarType.Atilog;
                ghostProperties.controller = ControllerType.Ghost;
            }

   
            SceneObject player = CarFactory.Get(playerProperties);

            SceneObject player2 = null;
            if (HDRGame.gameType == GameType.SplitScreen)
            {
                player2 = CarFactory.Get(player2Properties);
            }

            SceneObject opponent;
            int groupid = 0;

            // Linear search for the group named StartingGrid. If no group has that name, groupid
            // ends equal to the count and the indexing below throws.
            for (; groupid < scene.EntityGroups.Count; ++groupid)
            {
                if (scene.EntityGroups[groupid].Name == "StartingGrid")
                {
                    break;
                }
            }

            StartingGrid = scene.EntityGroups[groupid];


            GI_RaceTrackManager_Competitor competitor;

            // An unseeded Random takes a time-based seed, so the opponent line-up changes from
            // race to race.
            Random r = new Random();

            if ((HDRGame.gameType) != GameType.Live && HDRGame.gameType != GameType.SplitScreen)
            {
                for (int i = 0; i < 3; ++i)
                {
                    // Keeps drawing until it finds a type not yet taken. Six types and three picks
                    // always leave a free type, so the loop ends.
                    int cartype = r.Next(6);
                    while (cars[(CarType)(cartype)] == true)
                    {
                        cartype = r.Next(6);
                    }
                    cars[(CarType)(cartype)] = true;

                    aiProperties.car = (CarType)(cartype);
                    opponent = CarFactory.Get(aiProperties);

                    // XNA multiplies row vectors, so the translation is applied after the grid
                    // marker's transform. Each car sits 0.13 up and 4.75 along world +Z from its
                    // marker.
                    opponent.World = scene.EntityGroups[groupid].Entities[i].World * Matrix.CreateTranslation(new Vector3(0f, .13f, 4.75f));
                    // Opponents take slots and grid spots 0 to 2. The player gets slot and grid
                    // spot 3 below.
                    competitor = racemanager.getCompetitor(i);

                    competitor.Controller = opponent.Components.GetComponent<GI_RaceDriverAIController>( true );
                    // Each AI starts on the race line set on its grid spot's StartGridComponent.
                    competitor.Controller.CurrRLN = scene.EntityGroups[groupid].Entities[i].Components.GetComponent<StartGridComponent>( true ).StartingRaceLine;
                    // Manager IDs begin as list indexes; Update rewrites them every frame after
                    // sorting.
                    competitor.Controller.SetManagerID(Competitors.Count);

                    if (HDRGame.raceStyle == RaceStyle.Poker)
                    {
                        competitor.CardComponent = competitor.Controller.ParentObject.Components.GetComponent<AICardComponent>(true);
                        competitor.CardComponent.setID(Competitors.Count);
                    }

                    Competitors.Add(competitor);

                    // Registering the trigger puts its group into the collision rules and lets
                    // getOtherController find this car.
                    AddCarGroup(opponent.Components.GetComponent<CarTrigger>(true));
                }

                competitor = racemanager.getCompetitor(3);
                competitor.Controller = player.Components.GetComponent<PlayerControl>(true);
                competitor.Controller.SetManagerID(Competitors.Count);
                if (HDRGame.raceStyle == RaceStyle.Poker)
                {
                    competitor.CardComponent = player.Components.GetComponent<PlayerCardComponent>(true);
                    competitor.CardComponent.setID(Competitors.Count);
                }

                Competitors.Add(competitor);

                PlayerCompetitor = competitor;

                PlayerCar = player.Components.GetComponent<BEPUVehicle>( true );
                player.World = scene.EntityGroups[groupid].Entities[3].World * Matrix.CreateTranslation(new Vector3(0f, .13f, 4.75f));
                AddCarGroup(player.Components.GetComponent<CarTrigger>(true));
            }
            else if (HDRGame.gameType== GameType.Live)
            {
                // In Live games, the network slot index sets the competitor slot, the grid spot
                // and the manager ID for local and remote cars alike.
                networkmanager = OwnerSceneInterface.GetManager<GamePlayNetworkManager>(true);
                for (int i = 0; i < networkmanager.NumberOfPlayers; ++i)
                {
                    competitor = racemanager.getCompetitor(i);

                    // The one local player drives the car built above. Every other slot gets a
                    // ghost car.
                    if (networkmanager.isLocalLocalID(i))
                    {
                        competitor.Controller = player.Components.GetComponent<PlayerControl>( true );
                        competitor.Controller.SetManagerID(i);
                        if (HDRGame.raceStyle == RaceStyle.Poker)
                        {
                            competitor.CardComponent = player.Components.GetComponent<PlayerCardComponent>(true);
                            competitor.CardComponent.setID(i);
                        }

                        Competitors.Add(competitor);

                        PlayerCompetitor = competitor;

                        PlayerCar = player.Components.GetComponent<BEPUVehicle>( true );

                        player.World = scene.EntityGroups[groupid].Entities[i].World * Matrix.CreateTranslation(new Vector3(0f, .13f, 4.75f));
                        AddCarGroup(player.Components.GetComponent<CarTrigger>(true));
                        // Ties the competitor to its network identity so remote input and results
                        // can be matched to it.
                        competitor.Controller.NetID = networkmanager.getNetworkID(i);
                    }
                    else
                    {
                        // Remote players get a ghost car of the type the network session reports
                        // for their slot, driven by GhostInputController.
                        ghostProperties.car = networkmanager.getCar(i);
                        SceneObject remote = CarFactory.Get( ghostProperties );
                        competitor.Controller = remote.Components.GetComponent<GhostInputController>( true );
                        competitor.Controller.SetManagerID(i);
                        if (HDRGame.raceStyle == RaceStyle.Poker)
                        {
                            competitor.CardComponent = remote.Components.GetComponent<GhostCardComponent>(true);
                            competitor.CardComponent.setID(i);
                        }

                        Competitors.Add(competitor);

                        remote.World = scene.EntityGroups[groupid].Entities[i].World * Matrix.CreateTranslation(new Vector3(0f, .13f, 4.75f));

                        AddCarGroup(remote.Components.GetComponent<CarTrigger>(true));

                        competitor.Controller.NetID = networkmanager.getNetworkID(i);
                    }
                } 
            }
            else
            {
                // Split-screen: player one takes grid spot 0 and player two takes spot 1, with no
                // AI cars.
                competitor = racemanager.getCompetitor(0);
                competitor.Controller = player.Components.GetComponent<PlayerControl>(true);
                competitor.Controller.SetManagerID(Competitors.Count);
                if (HDRGame.raceStyle == RaceStyle.Poker)
                {
                    competitor.CardComponent = player.Components.GetComponent<PlayerCardComponent>(true);
                    competitor.CardComponent.setID(Competitors.Count);
                }

                Competitors.Add(competitor);

                PlayerCompetitor = competitor;

                PlayerCar = player.Components.GetComponent<BEPUVehicle>( true );
                player.World = scene.EntityGroups[groupid].Entities[0].World * Matrix.CreateTranslation(new Vector3(0f, .13f, 4.75f));
                AddCarGroup(player.Components.GetComponent<CarTrigger>(true));

                competitor = racemanager.getCompetitor(1);
                competitor.Controller = player2.Components.GetComponent<PlayerControl>(true);
                competitor.Controller.SetManagerID(Competitors.Count);
                if (HDRGame.raceStyle == RaceStyle.Poker)
                {
                    competitor.CardComponent = player2.Components.GetComponent<PlayerCardComponent>(true);
                    competitor.CardComponent.setID(Competitors.Count);
                }

                Competitors.Add(competitor);

                PlayerCompetitor2 = competitor;
                PlayerCar2 = player2.Components.GetComponent<BEPUVehicle>(true);
                player2.World = scene.EntityGroups[groupid].Entities[1].World * Matrix.CreateTranslation(new Vector3(0f, .13f, 4.75f));

                AddCarGroup(player2.Components.GetComponent<CarTrigger>(true));
            }
        }

        /// <summary>
        /// Scans indexes 0 to 3 for CurrentPosition 1 and returns that controller. If none of the
        /// four holds first place, it returns a random one of them. At least four competitors are
        /// needed, since those indexes are read directly.
        /// </summary>
        public RaceDriverAbstractController getFirstPlace()
        {
            for (int i = 0; i < 4; ++i)
            {
                if (Competitors[i].CurrentPosition == 1)
                {
                    return Competitors[i].Controller;
                }
            }

            return Competitors[CardTriggerComponent.Random.Next( 0, 4 )].Controller;
        }

        /// <summary>
        /// Rounds the remaining countdown up to whole seconds. For example, 5 s duration minus 3.2
        /// s elapsed gives ceil(1.8) = 2. During Racing the timer keeps growing, so 6.2 s gives
        /// ceil(-1.2) = -1. Every other status returns -1.
        /// </summary>
        public int GetRaceCountdown()
        {
            switch (RaceStatus)
            {
                case (RaceTrackManager_RaceStatus.GetReady):
                    {
                        return (int)Math.Ceiling( GetReadyTimeDuration - GetReadyTimer );
                    }
                
                case (RaceTrackManager_RaceStatus.Racing):
                    {
                        return (int)Math.Ceiling( GetReadyTimeDuration - GetReadyTimer );
                    }
                default:
                    {
                        return -1;
                    }
            }
        }

        /// <summary>
        /// Returns null for any id outside 0 to Count - 1. Otherwise it returns the entry at that
        /// list index, which is the competitor in position id + 1 after Update sorts.
        /// </summary>
        public RaceTrackManager_CompetitorInfo GetCompetitorInfo(int id)
        {
            if (id < 0 || id > Competitors.Count - 1)
            {
                return null;
            }

            return Competitors[id];
        }

        /// <summary>
        /// Ignores ids out of range. The lap may drop to zero or below; Update then places the car
        /// one or more extra track lengths behind the start line.
        /// </summary>
        public void DecreaseLap(int id)
        {
            if (id < 0 || id >= Competitors.Count)
            {
                return;
            }

            GI_RaceTrackManager_Competitor competitor = Competitors[id];

            competitor.CurrentLap--;
        }

        /// <summary>
        /// pos is 1-based and reads the list in its sorted order. The sign of FinalPosition picks
        /// the status: positive means finished, negative means retired, and zero means still
        /// racing.
        /// </summary>
        public string GetCompetitorNameByPosition(int pos, ref RaceTrackManager_CompetitorStatus status)
        {
            if (pos < 1 || pos > Competitors.Count)
            {
                status = RaceTrackManager_CompetitorStatus.Invalid;
                return "Invalid Driver Name";
            }

            GI_RaceTrackManager_Competitor competitor = Competitors[pos - 1];

            if (competitor.FinalPosition > 0)
            {
                status = RaceTrackManager_CompetitorStatus.Finished;
            }
            else if (competitor.FinalPosition < 0)
            {
                status = RaceTrackManager_CompetitorStatus.Retired;
            }
            else
            {
                status = RaceTrackManager_CompetitorStatus.Racing;
            }

            return Competitors[pos - 1].DriverName;
        }

        public RaceTrackManager_RaceStatus GetRaceStatus()
        {
            return RaceStatus;
        }

        public void SetRaceStatus(RaceTrackManager_RaceStatus raceStatus)
        {
            RaceStatus = raceStatus;
        }

        public int GetInterfaceCount()
        {
            return TrackInterfaces.Count;
        }

        /// <summary>
        /// Returns null rather than throwing for an out-of-range index. Callers that dereference
        /// the result need the index to exist.
        /// </summary>
        public TrackInterface GetInterface(int index)
        {
            if (index < 0 || index > TrackInterfaces.Count - 1)
            {
                return null;
            }

            return TrackInterfaces[index];
        }
        
        /// <summary>
        /// Finds which segment contains pos. Segment i runs from interface i - 1 to interface i,
        /// and segment 0 wraps back from the last interface. A point belongs to a segment when it
        /// passes four tests: ahead of the previous interface, not past the current one, and inside
        /// both walls. Only the horizontal part of the interface directions is used, so the end
        /// planes stand upright.
        /// </summary>
        public int GetInterface( ref Vector3 pos )
		{
            for (int i = 0; i < TrackInterfaces.Count; i++)
            {
                //calculate a plane to the track
                TrackInterface previous = (i == 0) ? TrackInterfaces[TrackInterfaces.Count - 1] : TrackInterfaces[i - 1];
                TrackInterface current = TrackInterfaces[i];

                //our direction vector
                frontNormal.X = previous.Direction.X;
                frontNormal.Y = 0;
                frontNormal.Z = previous.Direction.Z;

                frontNormal.Normalize();

                //construct our plane
				ConstructPlane( ref frontNormal, previous.Owner.World.Translation, out frontPlane );

                //Test our position
                float d;
                // d is the signed distance from the plane; zero or more means pos is on or ahead
                // of the previous interface.
                frontPlane.DotCoordinate( ref pos, out d );
                if (!(d < 0))
                {
                    //test the other side
                    backNormal = new Vector3( current.Direction.X, 0f, current.Direction.Z );

                    //our direction vector
                    backNormal.X = current.Direction.X;
                    backNormal.Y = 0;
                    backNormal.Z = current.Direction.Z;

                    backNormal.Normalize();

                    //construct our plane
					ConstructPlane( ref backNormal, current.Owner.World.Translation, out backPlane );
                    //Test our position
                    backPlane.DotCoordinate( ref pos, out d );
                    // Zero or below means pos has not yet passed the current interface.
                    if (d <= 0)
                    {
                        //test the sides
                        //left node
                        leftEdge.X = current.LeftWallNode.X - previous.LeftWallNode.X;
                        leftEdge.Y = current.LeftWallNode.Y - previous.LeftWallNode.Y;
                        leftEdge.Z = current.LeftWallNode.Z - previous.LeftWallNode.Z;

                        // For an edge heading along Vector3.Forward, Up cross edge points to -X,
                        // away from the track. Points inside the left wall therefore give e at or
                        // below zero.
                        Vector3.Cross( ref UP, ref leftEdge, out leftNormal );

                        leftNormal.Normalize();

						ConstructPlane( ref leftNormal, previous.LeftWallNode, out leftPlane );
                        float e;
                        leftPlane.DotCoordinate( ref pos, out e );

                        if (e <= 0)
                        {
                            //right node
                            rightEdge.X = current.RightWallNode.X - previous.RightWallNode.X;
                            rightEdge.Y = current.RightWallNode.Y - previous.RightWallNode.Y;
                            rightEdge.Z = current.RightWallNode.Z - previous.RightWallNode.Z;

                            // Here edge cross Up points to +X for a forward edge, outward past the
                            // right wall, so inside points again test at or below zero.
                            Vector3.Cross( ref rightEdge, ref UP, out rightNormal );
                            rightNormal.Normalize();

							ConstructPlane( ref rightNormal, previous.RightWallNode, out rightPlane );
                            rightPlane.DotCoordinate( ref pos, out d );

                            if (d <= 0)
                            {
                                // The first segment that encloses pos wins, so a point on a shared
                                // boundary plane matches the lower index.
                                return i;
                            }
                        }
                    }
                }
            }

			// -1 when pos lies in no segment, for example when the car is off the track or the
			// list is empty.
			return -1;
		}

		/// <summary>
		/// Increases the lap count for the competitor with the matching id, if they are still racing. 
		/// Also, if the number of laps has been reached, sets the race to finished. 
		/// </summary>
		/// <param name="id">The unique ID of the competitor.</param>
		/// <returns>Returns a boolean of whether or not the competitor just finished.</returns>
		public bool IncreaseLap(int id)
		{
            // Out-of-range ids report no finish and change nothing.
            if (id < 0 || id > Competitors.Count - 1)
			{
				return false;
			}

            GI_RaceTrackManager_Competitor competitor = Competitors[id];

			// Finished (positive) and retired (negative) competitors no longer count laps.
			if (competitor.FinalPosition != 0)
			{
				return false;
			}


            // The crossing that moves lap 0 to 1 ends the run-up from the grid rather than a timed
            // lap, so only later crossings can set BestLapTime. A BestLapTime of zero means no
            // best has been recorded yet.
            if (competitor.CurrentLap > 0)
            {
                if (competitor.BestLapTime == 0 || competitor.BestLapTime > competitor.CurrentLapTime)
                {
                    competitor.BestLapTime = competitor.CurrentLapTime;
                }
            }

			competitor.CurrentLap++;

			// Finishing by laps applies only to Battle style. A car passes the line LapCount+1
			// times to finish, since the first crossing moves the lap from 0 to 1.
			if ((HDRGame.raceStyle) == RaceStyle.Battle && competitor.CurrentLap > LapCount && competitor.FinalPosition == 0)
			{

				competitor.FinalPosition = competitor.CurrentPosition;
                // The race as a whole ends here only when player one's or player two's car
                // finishes, or when anyone finishes in a Live game. An AI finishing keeps its
                // FinalPosition while the others race on.
                if( competitor.Controller.ParentObject == PlayerCar.ParentObject 
                    || PlayerCar2 != null && competitor.Controller.ParentObject == PlayerCar2.ParentObject
                    || HDRGame.gameType== GameType.Live )
				{
                    
					EndRace();	
				}
                
                // Returns before the lap timers are cleared, so a finisher keeps the time and
                // distance of its last lap.
                return true;
			}
			// Each new lap starts its timer and lap distance from zero.
			competitor.CurrentLapTime = 0;
			competitor.CurrentLapDistance = 0;
			return false;
		}


	    /// <summary>
	    /// Counts a retirement for any in-range id; the competitor itself is not changed here.
	    /// Update compares the count with Competitors.Count - 1 to decide an elimination round.
	    /// </summary>
	    public void RetireFromRace(int id)
	    {
	        if( id  < 0|| id >= Competitors.Count )
	        {
	            return;
	        }

            RetiredCount++;
	    }

		/// <summary>
		/// Puts every competitor back on the starting grid for the next elimination round. 
		/// </summary>
		void RestartElimination()
		{
			OwnerSceneInterface.GetManager<RaceManager>( true );

			// Same resets as Start, so the next round runs the full GetReady countdown again.
			RetiredCount = 0;
			PreRaceTimer = 0.0f;
			GetReadyTimer = 0f;
			RacePaused = false;

			RaceStatus = RaceTrackManager_RaceStatus.GetReady;

			// The loop index becomes each competitor's position, manager ID and grid spot, so the
			// round's leader at index 0 starts on grid spot 0.
			for( int i = 0; i < Competitors.Count; ++i )
			{
				Competitors[i].CurrentLap = 0;
				Competitors[i].CurrentLapTime = 0;
				Competitors[i].TotalDistance = 0;
				Competitors[i].Controller.UnRetireFromRace();
				Competitors[i].CurrentPosition = i + 1;
				Competitors[i].Retired = false;
				Competitors[i].Controller.CurrRLN = StartingGrid.Entities[i].Components.GetComponent<StartGridComponent>( true ).StartingRaceLine;
				Competitors[i].Controller.SetManagerID( i );
				Competitors[i].Controller.CurrentInterfaceNum = 0;
				// Targets point at the segment from the last interface to interface 0, which is
				// the same starting state a car has at lap 0.
				Competitors[i].Controller.PreviousInterfaceNum = TrackInterfaces.Count - 1;
				Competitors[i].Controller.PreviousTarget = TrackInterfaces[TrackInterfaces.Count - 1];
				Competitors[i].Controller.CurrentTarget = TrackInterfaces[0];

				// ResetCar accepts the GetReady status set above. It zeroes the rigid body's
				// velocities and sets a mid-segment pose, which the next line replaces with the
				// grid pose.
				ResetCar( i );

				Competitors[i].Controller.ParentObject.World = StartingGrid.Entities[i].World * Matrix.CreateTranslation( new Vector3( 0f, .13f, 4.75f ) );
			}
		}

		/// <summary>
		/// Sets the time for the player who has not finished a race, in relation to the player who is first. This will make
		/// sure that other players who have not finished are not given the best lap time. 
		/// </summary>
		void ResolveRaceResults()
		{
			// Fixes final order, points and best laps, then marks the race Finished.
			int i;

            if ((HDRGame.raceStyle )== RaceStyle.Battle)
            {
			    foreach( GI_RaceTrackManager_Competitor competitor in Competitors )
			    {
					// Competitors still racing when the race ends take their live position as
					// their finishing position.
					if( competitor.FinalPosition == 0 )
					{
						competitor.FinalPosition = competitor.CurrentPosition;
					}

				    if( competitor.FinalPosition > 0 )
				    {
					    // Finishers sort above every racer, in finishing order. With 4 competitors
					    // and a 1000-unit race, 1st gets 1003 and 4th gets 1000.
					    competitor.TotalDistance = GetRaceLength() + (Competitors.Count - competitor.FinalPosition);
				    }
				    else if( competitor.FinalPosition < 0 )
				    {
					    // Retired entries get negative distances. With 4 competitors and a
					    // 1000-unit race, FinalPosition -1 gives (-4 + 1) * 1000 = -3000 and -3
					    // gives -1000.
					    competitor.TotalDistance = ((-Competitors.Count) - competitor.FinalPosition) * GetRaceLength();
					    competitor.Retired = true;
				    }  
			    }

			    // List.Sort is not stable, so competitors with equal TotalDistance may come out in
			    // either order.
			    Competitors.Sort( ( c1, c2 ) => { return c2.TotalDistance.CompareTo( c1.TotalDistance ); } );

			    for( i = 0; i < Competitors.Count; ++i )
			    {
				    GI_RaceTrackManager_Competitor competitor = Competitors[i];

				    // Only competitors with no recorded best lap are filled in. Retired ones get
				    // infinity, and AI cars get the qualifying time, plus two seconds unless they
				    // placed first.
				    if( competitor.BestLapTime == 0 )
				    {
					    if( competitor.Retired )
					    {
						    competitor.BestLapTime = Single.PositiveInfinity;
					    }
					    else if( competitor.Controller.GetType() == typeof( GI_RaceDriverAIController ) )
					    {
                            float qualifytime = TrackQualifyingTime;

						    if( i == 0 )
						    {
							    competitor.BestLapTime = qualifytime;
						    }
						    else
						    {
                                competitor.BestLapTime = qualifytime + 2;
						    }
					    }
				    }
			    }

			    float fastestlaptime = Single.PositiveInfinity;

			    for( i = 0; i < Competitors.Count; ++i )
			    {
				    GI_RaceTrackManager_Competitor competitor = Competitors[i];


				    // Points use the list index before FinalPosition is overwritten. Index 0 earns
				    // 10, index 1 earns 9, down to 1 at index 9. Anyone whose FinalPosition was
				    // negative (retired) earns 0.
				    competitor.FinalPoints = ((i >= 10 || competitor.FinalPosition <= 0) ? 0 : 10 - i);
				    
				    // From here, FinalPosition is the 1-based rank in the sorted list.
				    competitor.FinalPosition = i + 1;

				    if( competitor.BestLapTime < fastestlaptime && competitor.BestLapTime != 0 )
				    {
					    fastestlaptime = competitor.BestLapTime;
				    }
			    }
            }
            else
            {
                // Non-battle styles rank only by EliminationPoints, highest first. Lap distance
                // plays no part in their results.
                Competitors.Sort( ( c1, c2 ) => { return c2.EliminationPoints.CompareTo(c1.EliminationPoints ); } );

                // Position follows the order of the points sort, so ties in EliminationPoints fall
                // in whatever order the unstable sort leaves them.
                for (i = 0; i < Competitors.Count; ++i)
                {
                    Competitors[i].FinalPosition = i + 1;
                }
            }

		    // Finished stops Update from re-sorting and lets ResetCar and ResetLap still place
		    // cars.
		    SetRaceStatus( RaceTrackManager_RaceStatus.Finished );

		}


		/// <summary>
		/// Ends the race. 
		/// </summary>
		void EndRace()
		{

			// Reached from IncreaseLap, RegisterPokerScore and the elimination check in Update;
			// all results work happens in ResolveRaceResults.
			ResolveRaceResults();
		}

		#region Weave
		/// <summary>
		/// Among the nodes of the same interface, returns the non-merged node whose T is the
		/// largest value below the given node's T. It returns -1 when no such node exists. Scanning
		/// from the top index with a strict comparison makes the higher index win ties.
		/// </summary>
		public int GetNextLeftRaceLineNode( int interfacenum, int rlnindex )
		{
			TrackInterface inter = TrackInterfaces[interfacenum];

			RaceTrackManager_RaceLineNode rln = inter.nodes[rlnindex];

			RaceTrackManager_RaceLineNode nextrln;

			float mindist = Single.PositiveInfinity;
			int minindex = -1;

			for( int i = inter.nodes.Length - 1; i > -1; --i )
			{
				nextrln = inter.nodes[i];
				if( nextrln.T < rln.T && rln.T - nextrln.T < mindist && !nextrln.isMerged )
				{
					mindist = rln.T - nextrln.T;
					minindex = i;
				}
			}

			return minindex;
		}

		/// <summary>
		/// The normal is taken by ref and normalized in place, so the caller's vector changes too.
		/// D is minus the dot product of normal and point, which puts point on the plane. For
		/// normal (0,0,1) and point (0,0,5), D is -5, and DotCoordinate of (0,0,7) gives 2.
		/// </summary>
		public static void ConstructPlane(ref Vector3 normal, Vector3 point, out Plane o )
		{

		    normal.Normalize();

            float d = -normal.X * point.X - normal.Y * point.Y - normal.Z * point.Z;

		    o = new Plane(normal, d);

		}

		/// <summary>
		/// Gives each interface its distance from interface 0 along straight lines between their
		/// owners, in list order. TrackLength is that running sum plus the closing leg back to
		/// interface 0. For interfaces at (0,0,0), (10,0,0) and (10,0,10), the distances are 0, 10
		/// and 20, and the lap is 20 + 14.14 = 34.14.
		/// </summary>
		public void CalculateTrackLength()
		{
			if (TrackInterfaces.Count < 1 )
			{
				return;
			}

			TrackLength = 0.0f;
			TrackInterface prev = null;
			TrackInterface cur = null;

            for (int i = 0; i < TrackInterfaces.Count; i++)
			{
				cur = TrackInterfaces[i];

                if (i == 0)
				{
					cur.SetTrackDistance( 0.0f );
				}
				else
				{
					float length;

                    // Straight-line distance between consecutive interface owners; curves between
                    // them are not measured.
                    length = Vector3.Distance(prev.Owner.World.Translation, cur.Owner.World.Translation);
					cur.SetTrackDistance( length + prev.GetTrackDistance());

                    if (i == TrackInterfaces.Count - 1)
					{
                        // Only set on the last index, so a single interface leaves TrackLength at
                        // zero.
                        TrackLength = cur.GetTrackDistance() + Vector3.Distance(cur.Owner.World.Translation, TrackInterfaces[0].Owner.World.Translation);
					}
				}
				prev = cur;
			}
		}

		public float GetTrackLength()
		{
			return TrackLength;
		}

		/// <summary>
		/// Total race distance. It depends on LapCount, which Start sets after CalculateTrackLength
		/// but before any distance is measured.
		/// </summary>
		public float GetRaceLength()
		{
			return TrackLength * LapCount;
		}

        public int GetTotalLaps()
        {
            return LapCount;
        }
		#endregion

		#region Navigation Boundary Csalculations
		/// <summary>
		/// Fills td with the track direction and the car's distances to both walls of the segment
		/// that ends at interfaceNum. It returns true when left and right had to be swapped to
		/// match referenceFrame's own sides.
		/// </summary>
		public bool GetTrackData(int interfaceNum, ref Matrix car, ref RaceTrackManager_TrackData td, ref Matrix referenceFrame)
		{
			// if we are in global, we must trasform each matrixes in a reference instead
			if (referenceFrame == Matrix.Identity)
			{
				// referenceFrame is passed by ref, so a caller's identity matrix is replaced by
				// the car's matrix and stays replaced afterwards.
				referenceFrame = car;
			}

			float lW;
			float rW;

            // Segment 0 wraps back to the last interface, like everywhere else in this manager.
            int prevtargetnum = interfaceNum == 0 ? TrackInterfaces.Count - 1 : interfaceNum - 1;

            leftEdge = TrackInterfaces[interfaceNum].LeftWallNode - TrackInterfaces[prevtargetnum].LeftWallNode;
            leftEdge.X = TrackInterfaces[interfaceNum].LeftWallNode.X - TrackInterfaces[prevtargetnum].LeftWallNode.X;
            leftEdge.Y = TrackInterfaces[interfaceNum].LeftWallNode.Y - TrackInterfaces[prevtargetnum].LeftWallNode.Y;
            leftEdge.Z = TrackInterfaces[interfaceNum].LeftWallNode.Z - TrackInterfaces[prevtargetnum].LeftWallNode.Z;

            rightEdge.X = TrackInterfaces[interfaceNum].RightWallNode.X - TrackInterfaces[prevtargetnum].RightWallNode.X;
            rightEdge.Y = TrackInterfaces[interfaceNum].RightWallNode.Y - TrackInterfaces[prevtargetnum].RightWallNode.Y;
            rightEdge.Z = TrackInterfaces[interfaceNum].RightWallNode.Z - TrackInterfaces[prevtargetnum].RightWallNode.Z;

            Vector3.Cross(ref UP, ref leftEdge, out leftNormal);
			// Negating turns the normal to face into the track, so the car's signed distance from
			// the left wall is positive on the track side.
			leftNormal = -leftNormal;

			leftNormal.Normalize();

            Vector3.Cross(ref rightEdge, ref UP, out rightNormal);

			// Likewise the right normal now faces inward, toward the left wall.
			rightNormal = -rightNormal;
			rightNormal.Normalize();

			// project vector between v1 and center and left/right walls normals
			lW = Vector3.Dot(car.Translation - TrackInterfaces[interfaceNum].LeftWallNode, leftNormal);
			// Signed distances from each wall to the car along the inward normals; a car 3 units
			// inside the left wall gives lW = 3.
			rW = Vector3.Dot(car.Translation - TrackInterfaces[interfaceNum].RightWallNode, rightNormal);

            // The track direction of this segment, from the previous interface's owner to the
            // current one.
            td.Direction = TrackInterfaces[interfaceNum].Owner.World.Translation - TrackInterfaces[prevtargetnum].Owner.World.Translation;

			td.Direction.Normalize();

			//test if we are on the left or right portion of the track
			if (Vector3.Transform(car.Translation + (-leftNormal * lW), Matrix.Invert( referenceFrame)).X > 0 )
			{
				//we are on the right portion of the track
				td.LeftWallDistance = rW;
				// The foot of the car on the left wall, moved into referenceFrame's local space,
				// has positive X here. That puts the left wall on the frame's right, so walls and
				// Direction are swapped and the method returns true.
				td.LeftWallPlane.Normal = rightNormal;
				td.LeftWallPlane.D = Vector3.Dot( TrackInterfaces[interfaceNum].RightWallNode, rightNormal );

				td.RightWallDistance = lW;
				td.RightWallPlane.Normal = leftNormal;
				td.RightWallPlane.D = Vector3.Dot(TrackInterfaces[interfaceNum].LeftWallNode, leftNormal);
				td.Direction = -td.Direction;
				return true;
			}
			//we are on the left portion of the track
			td.LeftWallDistance = lW;
			// False means the walls keep their track-relative sides and Direction points along the
			// track.
			td.LeftWallPlane.Normal = leftNormal;
			td.LeftWallPlane.D = Vector3.Dot(TrackInterfaces[interfaceNum].LeftWallNode, leftNormal);

			td.RightWallDistance = rW;
			td.RightWallPlane.Normal = rightNormal;
			td.RightWallPlane.D = Vector3.Dot(TrackInterfaces[interfaceNum].RightWallNode, rightNormal);

			return false;
		}
		#endregion

        ~TrackManager()
        {
        }

		/// <summary>
		/// Calculates the best possible point for the AI to aim at based on lookaheaddistance, and next/prev interfaces. 
		/// </summary>
		public Vector3 GetRoadAheadPoint(int interfacenum, int rlnindex, int prevrlnindex, float laneInterpolator, Vector3 pos, float lookaheaddistance, ref bool mergeAhead, float mergeAheadDistance, ref float mergeDistanceResult )
		{
			// Projects pos onto two race lines, rlnindex and prevrlnindex, over the segment that
			// ends at interfacenum. It then walks forward one interface at a time until the
			// distance left on the rlnindex line covers lookaheaddistance. mergeAhead is always
			// set false, and mergeAheadDistance and mergeDistanceResult are not read or written.
			int numInterfaces = TrackInterfaces.Count;
			float distToNode;
			Vector3 result = Vector3.Zero;
			TrackInterface currentInterface = TrackInterfaces[interfacenum];
			TrackInterface previousInterface = TrackInterfaces[interfacenum == 0 ? numInterfaces - 1 : interfacenum - 1];
			Vector3 nextDirection = currentInterface.GetMatchingRaceLineNode(rlnindex).Position - previousInterface.GetMatchingRaceLineNode(rlnindex).Position;
			Vector3 prevDirection = currentInterface.GetMatchingRaceLineNode(prevrlnindex).Position - previousInterface.GetMatchingRaceLineNode(prevrlnindex).Position;

			Vector3 normDir1 = nextDirection;
			Vector3 normDir2 = prevDirection;

			normDir1.Normalize();
			normDir2.Normalize();

			// Length of pos projected along the rlnindex line, measured from that line's node on
			// the previous interface.
			float dot = Vector3.Dot(normDir1, pos - previousInterface.GetMatchingRaceLineNode(rlnindex).Position);

			Vector3 start1 = previousInterface.GetMatchingRaceLineNode(rlnindex).Position + normDir1 * dot;

			dot = Vector3.Dot(normDir2, pos - previousInterface.GetMatchingRaceLineNode(prevrlnindex).Position);

			Vector3 start2 = previousInterface.GetMatchingRaceLineNode(prevrlnindex).Position + normDir2 * dot;
			bool foundResult = false;

			mergeAhead = false;

			while( true )
			{
				// Only the rlnindex line's remaining length decides when to stop; the other line
				// is extended by the same amount.
				distToNode = ( currentInterface.GetMatchingRaceLineNode( rlnindex ).Position - start1 ).Length();

				if( !foundResult )
				{
					if( distToNode >= lookaheaddistance )
					{
						nextDirection = currentInterface.GetMatchingRaceLineNode(rlnindex).Position - previousInterface.GetMatchingRaceLineNode(rlnindex).Position;
						prevDirection = currentInterface.GetMatchingRaceLineNode(prevrlnindex).Position - previousInterface.GetMatchingRaceLineNode(prevrlnindex).Position;

						normDir1 = nextDirection;
						normDir2 = prevDirection;

						normDir1.Normalize();

						normDir2.Normalize();

						// Both lines are extended lookaheaddistance from their current start, then
						// blended. A laneInterpolator of 0 gives the prevrlnindex point, 1 gives
						// the rlnindex point, and values outside 0 to 1 are clamped.
						result = Vector3.Lerp(start2 + normDir2 * lookaheaddistance, start1 + normDir1 * ( lookaheaddistance ), MathHelper.Clamp( laneInterpolator, 0, 1) );
						foundResult = true;
                        return result;
					}
					else
					{
						// Example: with 30 to look ahead and 12 left to the next node, 18 remain
						// to cover from that node on the following segment.
						lookaheaddistance -= distToNode;
					}
				}

				// Later segments start exactly at the current interface's nodes rather than at a
				// projection.
				start1 = currentInterface.GetMatchingRaceLineNode(rlnindex).Position;
				start2 = currentInterface.GetMatchingRaceLineNode(prevrlnindex).Position;

				//increment the interface
				interfacenum++;
				// Wraps past the last interface, so the walk goes around the loop. The loop only
				// exits through the return above, so it needs segment lengths that eventually
				// reach lookaheaddistance.
				if( interfacenum == numInterfaces ) interfacenum = 0;

				//move to next interface
				previousInterface = currentInterface;
				currentInterface = TrackInterfaces[interfacenum];
			}
		}

		/// <summary>
		/// Finds the number of nodes on a track interface. Necessary because nodes off to the side are now worth three. 
		/// </summary>
		private int getNumberOfNodes( TrackInterface inter )
		{
			// Starts at three and subtracts one for each of nodes 0, 1 and 2 that is merged. The
			// interface must have at least three nodes, or the indexing throws.
			int result = 3;
			if( inter.nodes[0].isMerged ) result--;
			if( inter.nodes[1].isMerged ) result--;
			if( inter.nodes[2].isMerged ) result--;
			return result;
		}

		/// <summary>
		/// Mirror of GetNextLeftRaceLineNode: picks the non-merged node with the smallest T above
		/// the given node's T, or -1 if there is none. Scanning upward makes the lower index win
		/// ties.
		/// </summary>
		public int GetNextRightRaceLineNode( int interfacenum, int rlnindex )
		{
			TrackInterface inter = TrackInterfaces[interfacenum];

			RaceTrackManager_RaceLineNode rln = inter.nodes[rlnindex];

			RaceTrackManager_RaceLineNode nextrln;

			float mindist = Single.PositiveInfinity;
			int minindex = -1;

			for( int i = 0; i < inter.nodes.Length; ++i )
			{
				nextrln = inter.nodes[i];
				if( nextrln.T > rln.T && nextrln.T - rln.T < mindist && !nextrln.isMerged )
				{
					mindist = nextrln.T - rln.T;
					minindex = i;
				}
			}

			return minindex;
		}

		/// <summary>
		/// Picks the race line whose segment, from the previous interface's matching node to this
		/// interface's node, passes nearest to position. An interface with fewer than two nodes
		/// returns 0. If every node is merged, the result is -1.
		/// </summary>
		public int GetClosestRaceLine(int index, Vector3 position)
		{
			TrackInterface ti = TrackInterfaces[index];

			if( ti.nodes.Length < 2 )
			{
				return 0;
			}
			else
			{
				TrackInterface prevti = TrackInterfaces[index == 0 ? TrackInterfaces.Count - 1 : index - 1];

				float smallestdistance = 100000000;
				int smallestdistanceindex = -1;

                for (int i = 0; i < ti.nodes.Length; ++i)
				{
					if (!ti.nodes[i].isMerged)
					{
						// Merged nodes are skipped, so a merged line is never returned.
						float distance = DistanceToLineSegment(position, prevti.GetMatchingRaceLineNode(i).Position, ti.nodes[i].Position);
						if (distance < smallestdistance)
						{
							smallestdistance = distance;
							smallestdistanceindex = i;
						}
					}
				}

				return smallestdistanceindex;
			}
		}

		/// <summary>
		/// Calculates the distance between a position and a segment defined by two vectors. Used for partition based steering instead of nodes. 
		/// </summary>
		private float DistanceToLineSegment( Vector3 position, Vector3 seg1, Vector3 seg2 )
		{
			// Projects onto the segment and clamps to its ends. For a segment (0,0,0) to (10,0,0)
			// and position (4,3,0), dot is 40 and segdot is 100, so t = 0.4 and the distance is 3.
			Vector3 segment = seg2 - seg1;
			Vector3 seg1ToPosition = position - seg1;

			float dot = Vector3.Dot( seg1ToPosition, segment );
			// The position lies behind seg1, or the segment has zero length, so seg1 is nearest.
			// This case also prevents the division below from using a zero segdot.
			if( dot <= 0 )
			{
				return seg1ToPosition.Length();
			}

			float segdot = Vector3.Dot( segment, segment );
			// The projection falls past seg2, so seg2 is nearest.
			if( segdot <= dot )
			{
				return Vector3.Distance( position, seg2 );
			}

			float t = dot / segdot;

			Vector3 pointOnSegment = seg1 + ( t * segment );
			return Vector3.Distance( position, pointOnSegment );
		}

		#endregion

		/// <summary>
		/// Empty implementations; this manager does no preference or rendering work.
		/// </summary>
		public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        public void BeginFrameRendering(ISceneState scenestate)
        {
        }

        public void EndFrameRendering()
        {
        }

		/// <summary>
		/// Negative indexes are clamped to 0; an index at or past Count throws. The result is the
		/// unit vector from the previous interface's owner to this one's.
		/// </summary>
		public Vector3 getTrackSectionDirection( int targetInterface)
		{
			targetInterface = targetInterface < 0 ? 0 : targetInterface;

			TrackInterface cur = TrackInterfaces[targetInterface];
			TrackInterface prev = TrackInterfaces[targetInterface == 0 ? TrackInterfaces.Count - 1 : targetInterface - 1];

			Vector3 dd = cur.Owner.World.Translation - prev.Owner.World.Translation;
			dd.Normalize();

			return dd;
		}
        /// <summary>
        /// Builds the turn value for AI
        /// </summary>
		public Matrix GetTrackSectionRotation( int targetInterface)
		{
			// Same clamping and wrap as getTrackSectionDirection.
			targetInterface = targetInterface < 0 ? 0 : targetInterface;

			TrackInterface cur = TrackInterfaces[targetInterface];
			TrackInterface prev = TrackInterfaces[targetInterface == 0 ? TrackInterfaces.Count - 1 : targetInterface - 1];

			Vector3 dd = cur.Owner.World.Translation - prev.Owner.World.Translation;
			dd.Normalize();

			// The angle comes from the full normalized direction, so slope changes it, but only a
			// yaw rotation is built.
			float angle = (float)Math.Acos(Vector3.Dot(Vector3.Forward, dd));
			// A positive Y rotation turns Forward toward -X, hence the sign choice. For dd =
			// (-1,0,0) the angle is +pi/2, and Forward maps to (-1,0,0).
			angle = dd.X < 0 ? angle : -angle;
			return Matrix.CreateRotationY(angle);
		}

        /// <summary>
        /// id is a current list index. Reaching HDRGame.PokerPoints ends the race, and
        /// ResolveRaceResults then ranks everyone by EliminationPoints.
        /// </summary>
        public void RegisterPokerScore(int id, int score)
        {
            Competitors[id].EliminationPoints = score;

            if (Competitors[id].EliminationPoints >= (HDRGame.PokerPoints))
            {
                EndRace();
            }
        }

		/// <summary>
		/// Measures, sorts and renumbers competitors when there are at least two interfaces, runs
		/// elimination rounds, and then advances the countdown. The countdown part runs even
		/// without interfaces.
		/// </summary>
		public void Update(GameTime gametime)
		{
			if( TrackInterfaces.Count > 1 )
			{
				for( int i = 0; i < Competitors.Count; ++i )
				{
					GI_RaceTrackManager_Competitor competitor = Competitors[i];


					// Competitors without a controller or whose connection reports Disconnected
					// keep their last TotalDistance.
					if (competitor.Controller != null && competitor.Controller.GetConnectionStatus()!=GI_RaceDriverController_ConnectionStatus.Disconnected )
					{
                        
                        // Same finished and retired distances as ResolveRaceResults, so finishers
                        // stay ahead of racers and retirees fall behind them.
                        if (competitor.FinalPosition > 0)
						{
							competitor.TotalDistance = GetRaceLength() + (Competitors.Count - competitor.FinalPosition);
						}
						else if (competitor.FinalPosition < 0)
						{
							competitor.TotalDistance = ((-Competitors.Count) - competitor.FinalPosition) * GetRaceLength();
						}
						else
						{
							// Position on the loop is the previous interface's cumulative distance
							// plus the car's offset projected onto the segment's direction.
							int ctarget = competitor.Controller.GetCurrentTarget();
							TrackInterface current =  TrackInterfaces[ctarget ];
						    TrackInterface previous =  TrackInterfaces[ ctarget == 0 ? TrackInterfaces.Count - 1 : ctarget - 1 ];

                            float distance = previous.GetTrackDistance();
							Vector3 dd = current.Owner.World.Translation - previous.Owner.World.Translation;
							dd.Normalize();
							// The projection can be negative or exceed the segment length when the
							// car is outside the segment; the value is used as is.
							distance += Vector3.Dot(dd, competitor.Controller.ParentObject.World.Translation - previous.Owner.World.Translation);

                            // Lap 0 lies before the first crossing, so the car is counted one
                            // track length behind the start. With TrackLength 1000 and 950 along
                            // the loop, lap 0 gives -50, lap 2 gives 1950, and lap -1 gives 950 -
                            // 2000 = -1050.
                            if (competitor.CurrentLap <= 0)
							{
								distance -= TrackLength + (TrackLength * Math.Abs(competitor.CurrentLap));
							}
							else
							{
								distance += (competitor.CurrentLap - 1) * TrackLength;
							}

							competitor.TotalDistance = distance;

							// Lap time only grows while racing and unpaused.
							if (!RacePaused && RaceStatus == RaceTrackManager_RaceStatus.Racing)
							{
                                competitor.CurrentLapTime += (float)gametime.ElapsedGameTime.TotalSeconds;
							}
						}
					}
				}

                // The order is frozen outside Racing, so grid order holds during GetReady and
                // final results hold once Finished.
                if (RaceStatus == RaceTrackManager_RaceStatus.Racing)
				{
                    Competitors.Sort( ( c1, c2 ) => { return c2.TotalDistance.CompareTo( c1.TotalDistance ); } );
				}

                // Every frame, list index becomes manager ID, card ID and 1-based position. Any id
                // a caller holds is only valid for the current order.
                for( int i = 0; i < Competitors.Count; ++i )
                {
                    GI_RaceTrackManager_Competitor competitor = Competitors[i];
                    competitor.Controller.SetManagerID( i );
                    if (HDRGame.raceStyle == RaceStyle.Poker)
                    {
                        competitor.CardComponent.setID(i);
                    }
                    competitor.CurrentPosition = i + 1;
                }
                
                // Elimination: any car leaving the first track screen's view is retired. When one
                // car remains, it scores a point.
                if ((HDRGame.raceStyle )== RaceStyle.Elimination && RaceStatus == RaceTrackManager_RaceStatus.Racing && !restartelimination)
                {
                    // The frustum comes from Screens.Track1's view-projection, so only that
                    // screen's camera decides eliminations.
                    BoundingFrustum boundingcamfrustum = new BoundingFrustum(Screens.Track1.ViewProjection);

                    for (int i = 0; i < Competitors.Count; i++)
                    {
                        if (!Competitors[i].Retired && !boundingcamfrustum.Intersects(Competitors[i].Controller.ParentObject.WorldBoundingSphere))
                        {
                            Competitors[i].Retired = true;
                            Competitors[i].Controller.RetireFromRace();
                        }
                    }

                    // Counts come from RetireFromRace calls, not from the Retired flags set here.
                    if (RetiredCount == (Competitors.Count - 1))
                    {
                        // The pre-incremented point is compared with the target. For a target of
                        // 3, the third round won ends the race instead of scheduling another.
                        if ((++Competitors[0].EliminationPoints) < (HDRGame.EliminationPoints))
                        {
                            restartelimination = true;
                            // Delay before the next round, in milliseconds.
                            restartcount = 600;
                        }
                        else
                        {
                            EndRace();
                        }
                    }
                }
                else if (restartelimination)
                {
                    // ElapsedGameTime.Milliseconds is the millisecond part of the frame time, so
                    // each frame under one second subtracts its full length.
                    restartcount -= gametime.ElapsedGameTime.Milliseconds;
                    if (restartcount < 0)
                    {
                        // The round winner is also retired before RestartElimination clears every
                        // Retired flag and puts all cars back on the grid.
                        Competitors[0].Controller.RetireFromRace();
                        Competitors[0].Retired = true;
                        restartelimination = false;
                        RestartElimination();
                    }
                }
			}

            // MainMenu is promoted to GetReady on the first Update, so the countdown starts
            // without anything else changing the status.
            if (RaceStatus==RaceTrackManager_RaceStatus.MainMenu || RaceStatus == RaceTrackManager_RaceStatus.GetReady)
			{

                PreRaceTimer += gametime.ElapsedGameTime.Milliseconds / 1000.0f;

                RaceStatus = RaceTrackManager_RaceStatus.GetReady;
                if (RaceStatus == RaceTrackManager_RaceStatus.GetReady)
				{
					//assume the player and cars are prepared
                    GetReadyTimer += gametime.ElapsedGameTime.Milliseconds / 1000.0f;

                    // With the default 5 s and about 16 ms frames, this fires after roughly 313
                    // frames.
                    if (GetReadyTimer >= GetReadyTimeDuration)
					{
						PreRaceTimer = 0.0f;
						RaceStatus = RaceTrackManager_RaceStatus.Racing;
                        if (HDRGame.gameType == GameType.Live)
                        {
                            GamePlayNetworkManager.Status = GameStatus.Race;
                        }
					}
				}
			}
            else
            {
                // Keeps counting after the countdown; GetRaceCountdown reads this as a value at or
                // below zero.
                GetReadyTimer += gametime.ElapsedGameTime.Milliseconds / 1000.0f;
            }
		}


		/// <summary>
		/// Puts the specified car back on the track at the specified target interface. 
		/// </summary>
        public void ResetLap(int id)
        {
            // Only acts while Racing, Testing or Finished, and only after the first crossing. It
            // puts the car on the segment from interface 0 to 1 and recomputes its distance. At
            // least two interfaces are needed, since GetInterface returns null past the end.
            if (id < 0 || id >= Competitors.Count || (RaceStatus != RaceTrackManager_RaceStatus.Racing && RaceStatus != RaceTrackManager_RaceStatus.Testing && RaceStatus != RaceTrackManager_RaceStatus.Finished))
            {
                return;
            }

            GI_RaceTrackManager_Competitor competitor = Competitors[id];

            if (competitor.Controller != null)
            {
                if (competitor.CurrentLap > 0)
                {
                    competitor.Controller.CurrentInterfaceNum = 1;
                    competitor.Controller.PreviousInterfaceNum = 0;
                    competitor.Controller.CurrentTarget = GetInterface(1);
                    competitor.Controller.PreviousTarget = GetInterface(0);

                    ResetCar(id);

                    float distance = GetInterface(0).GetTrackDistance();
                    Vector3 dd = GetInterface(1).Owner.World.Translation - GetInterface(0).Owner.World.Translation;
                    dd.Normalize();
                    distance += Vector3.Dot(dd, competitor.Controller.ParentObject.World.Translation - GetInterface(0).Owner.World.Translation);

                    // Same lap offset as Update for laps of 1 or more, so the car's rank updates
                    // before the next frame.
                    distance += (competitor.CurrentLap - 1) * TrackLength;

                    competitor.TotalDistance = distance;
                }

            }
        }

        /// <summary>
        /// Same placement as ResetCar(int), with no race-status check. It also sets both targets
        /// and puts the object back to automatic updates.
        /// </summary>
        public void ResetCar(SiraController Controller)
        {
            int current = Controller.GetCurrentTarget();
            int previous = current == 0 ? TrackInterfaces.Count - 1 : current - 1;


            Vector3 pos1 = TrackInterfaces[previous].Owner.World.Translation;
            Vector3 pos2 = TrackInterfaces[current].Owner.World.Translation;
            // Midpoint of the segment. For interfaces at (0,0,0) and (0,0,-20), the car lands at
            // (0,0,-10) facing Forward, since the section rotation is zero there.
            Vector3 pos = (pos1 + pos2) * .5f;

            Matrix rot = GetTrackSectionRotation(current);

            Controller.ParentObject.World = rot * Matrix.CreateTranslation(pos);

            Controller.rigidbody.AngularVelocity = Vector3.Zero;
            Controller.rigidbody.LinearVelocity = Vector3.Zero;

            Controller.CurrentTarget = TrackInterfaces[current];
            Controller.PreviousTarget = TrackInterfaces[previous];

            Controller.ParentObject.UpdateType = UpdateType.Automatic;
        }


		/// <summary>
		/// Puts the specified car back on the track as close to the AI's current position as possible. 
		/// </summary>
        public void ResetCar(int id)
        {
            
            // Unlike ResetLap, GetReady is allowed here, which lets RestartElimination reset cars
            // during its countdown.
            if (id < 0 || id >= Competitors.Count || (RaceStatus != RaceTrackManager_RaceStatus.Racing && RaceStatus != RaceTrackManager_RaceStatus.Testing && RaceStatus != RaceTrackManager_RaceStatus.Finished && RaceStatus != RaceTrackManager_RaceStatus.GetReady))
            {
                return;
            }

            GI_RaceTrackManager_Competitor competitor = Competitors[id];

            if (competitor.Controller != null)
            {
					int current = competitor.Controller.GetCurrentTarget();
					int previous = current == 0 ? TrackInterfaces.Count - 1 : current - 1;


					Vector3 pos1 = TrackInterfaces[previous].Owner.World.Translation;
					Vector3 pos2 = TrackInterfaces[current].Owner.World.Translation;
					Vector3 pos = (pos1 + pos2) * .5f;

					Matrix rot = GetTrackSectionRotation(current);

					competitor.Controller.ParentObject.World = rot * Matrix.CreateTranslation(pos);

					competitor.Controller.rigidbody.AngularVelocity = Vector3.Zero;
					competitor.Controller.rigidbody.LinearVelocity = Vector3.Zero;

            }

        }


		/// <summary>
		/// Adds a new track interface to the list, if it doesn't already exist. 
		/// </summary>
		public void Submit(TrackInterface inter)
		{
			// Duplicates are ignored. Sorting after each add keeps list order, which is the track
			// order every method here relies on; CalculateTrackLength must run again after any
			// change.
			if (!TrackInterfaces.Contains(inter))
			{
				TrackInterfaces.Add(inter);
				TrackInterfaces.Sort();
			}
		}


		/// <summary>
		/// Removes a track interface from the list, if it exists. 
		/// </summary>
		public void Remove(TrackInterface inter)
		{
			if (TrackInterfaces.Contains(inter))
			{
				TrackInterfaces.Remove(inter);
				// Sorting after removal keeps the same ordering rule as Submit.
				TrackInterfaces.Sort();
			}
		}

        /// <summary>
        /// Adds a car trigger to the list, if it doesn't already exist. 
        /// </summary>
        public void AddCarGroup(CarTrigger group)
        {
            // Duplicates are ignored, so each trigger's group is added once.
            if (!cartriggers.Contains(group))
            {
                cartriggers.Add(group);
                cargroups.Add(group.trigger.CollisionInformation.CollisionRules.Group);
            }
        }

		/// <summary>
		/// Adds a car trigger base to the list, if it doesn't already exist. 
		/// </summary>
		public void AddAITrigger(CarTriggerBase trigger)
		{
			if (!carSensors.Contains(trigger))
			{
				carSensors.Add(trigger);
				sensorgroups.Add(trigger.trigger.CollisionInformation.CollisionRules.Group);
			}
		}

        public void AddTrackGroup(CollisionGroup g)
        {
            trackgroup = g;
        }

        public void AddCarHull(CollisionGroup g)
        {
            if (!carhullgroups.Contains(g))
            {
                carhullgroups.Add(g);
            }
        }

        /// <summary>
        /// Finds the car whose trigger shares the collision group of other, comparing by
        /// GetHashCode. It prefers the AI controller, then PlayerControl, then
        /// GhostInputController. It stops at the first matching trigger and returns null when none
        /// match.
        /// </summary>
        public RaceDriverAbstractController getOtherController(Collidable other)
        {
            RaceDriverAbstractController retval = null;

            RaceDriverAbstractController result;
            foreach (CarTrigger carTrigger in cartriggers)
            {
                if (carTrigger.trigger.CollisionInformation.CollisionRules.Group.GetHashCode() == other.CollisionRules.Group.GetHashCode())
                {
                    result = carTrigger.ParentObject.Components.GetComponent<GI_RaceDriverAIController>(false);
                    if (result != null)
                    {
                        retval = result;
                    }
                    else
                    {
                        retval = carTrigger.ParentObject.Components.GetComponent<PlayerControl>(false);
                    }

                    if (retval != null)
                    {
                        break;
                    }
                    // Only reached when the matched car has neither an AI nor a player controller.
                    retval = carTrigger.ParentObject.Components.GetComponent<GhostInputController>(false);
                    break;

                }
            }

            return retval;
        }

        /// <summary>
        /// Keeps, in their original order, only triggers whose car has a PlayerControl or a
        /// GI_RaceDriverAIController. Other cars can no longer be found by getOtherController;
        /// cargroups keeps their groups.
        /// </summary>
        public void cullTriggers()
        {
            CarTrigger[] ct = new CarTrigger[cartriggers.Count];
            cartriggers.CopyTo(ct);

            for (int i = 0; i < ct.Length; i++)
            {
                if (ct[i].ParentObject.Components.GetComponent<PlayerControl>(false) == null &&
                    ct[i].ParentObject.Components.GetComponent<GI_RaceDriverAIController>(false) == null)
                {
                    ct[i] = null;
                }
            }

            cartriggers.Clear();
            foreach (CarTrigger c in ct)
            {
                if (c != null)
                {
                    cartriggers.Add(c);
                }
            }
        }

		//add whatever groups of collision rules need to be defined here
		public void CreateCollisionRules()
		{
			// Car triggers and sensors detect each other without a solver response (NoSolver),
			// hulls collide normally with each other and with the track, and hulls and the track
			// never pair with triggers or sensors (NoBroadPhase). All groups and the track group
			// must be registered before this runs.
			CollisionGroup.DefineCollisionRulesInSet( cargroups, BEPUphysics.CollisionRuleManagement.CollisionRule.NoSolver, BEPUphysics.CollisionRuleManagement.CollisionRule.NoBroadPhase );
			CollisionGroup.DefineCollisionRulesInSet( sensorgroups, BEPUphysics.CollisionRuleManagement.CollisionRule.NoSolver, BEPUphysics.CollisionRuleManagement.CollisionRule.NoBroadPhase );
			CollisionGroup.DefineCollisionRulesBetweenSets( cargroups, sensorgroups, BEPUphysics.CollisionRuleManagement.CollisionRule.NoSolver );
			CollisionGroup.DefineCollisionRulesInSet( carhullgroups, BEPUphysics.CollisionRuleManagement.CollisionRule.Normal, BEPUphysics.CollisionRuleManagement.CollisionRule.Normal );
			CollisionGroup.DefineCollisionRulesBetweenSets( carhullgroups, sensorgroups, BEPUphysics.CollisionRuleManagement.CollisionRule.NoBroadPhase );
			CollisionGroup.DefineCollisionRulesBetweenSets( carhullgroups, cargroups, BEPUphysics.CollisionRuleManagement.CollisionRule.NoBroadPhase );
            CollisionGroup.DefineCollisionRulesWithSet(trackgroup, sensorgroups, BEPUphysics.CollisionRuleManagement.CollisionRule.NoBroadPhase);
            CollisionGroup.DefineCollisionRulesWithSet(trackgroup, carhullgroups, BEPUphysics.CollisionRuleManagement.CollisionRule.Normal);
            CollisionGroup.DefineCollisionRulesWithSet(trackgroup, cargroups, BEPUphysics.CollisionRuleManagement.CollisionRule.NoBroadPhase);
		}

        /// <summary>
        /// Removes the same rule pairs CreateCollisionRules defined, and does it before the lists
        /// are emptied, because removal needs the groups still in them.
        /// </summary>
        public void Clear()
        {
            CollisionGroup.RemoveCollisionRulesInSet(cargroups);
            CollisionGroup.RemoveCollisionRulesInSet(sensorgroups);

            CollisionGroup.RemoveCollisionRulesBetweenSets(cargroups, sensorgroups);
			CollisionGroup.RemoveCollisionRulesInSet( carhullgroups );
            CollisionGroup.RemoveCollisionRulesBetweenSets(carhullgroups, sensorgroups);
            CollisionGroup.RemoveCollisionRulesBetweenSets(carhullgroups, cargroups);


            CollisionGroup.RemoveCollisionRulesWithSet(trackgroup, sensorgroups);
            CollisionGroup.RemoveCollisionRulesWithSet(trackgroup, carhullgroups);
            CollisionGroup.RemoveCollisionRulesWithSet(trackgroup, cargroups);


            // Emptying Competitors and the player references is what lets a later Start build a
            // fresh field.
            Competitors.Clear();
            PlayerCar = null;
            PlayerCar2 = null;
            PlayerCompetitor = null;
            PlayerCompetitor2 = null;
            TrackInterfaces.Clear();
            cartriggers.Clear();
            cargroups.Clear();
            carSensors.Clear();
            sensorgroups.Clear();
            carhullgroups.Clear();
            trackgroup = null;
        }

		#region paused

        /// <summary>
        /// Only stores the flag; nothing else reacts to a pause immediately.
        /// </summary>
        public void PauseRace(bool pause)
        {
            _RacePaused = pause;
        }
		#endregion

		/// <summary>
		/// Unloading removes the collision rules and empties every list through Clear.
		/// </summary>
		public void Unload()
		{
			Clear();
		}

    }

}

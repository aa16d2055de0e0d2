/*
 * Runs one race on a chosen track: it loads the track scene, sets up one chase camera (two in
 * split screen), updates the cameras and HUD text each frame, and draws the sky, the scene, the
 * HUD and floating driver names. Load must run before Update and Draw. It assigns the track
 * manager, the player hulls and the fonts, and it sets sessionstarted, which gates both of those
 * methods. Update fills the HUD strings that Draw reads. In split screen, Draw flips rendertop so
 * that each call renders only one player's view. Pausing, restarting and leaving the race all end
 * by closing the session, after first recording the next scene in next.
 */
using System;
using System.Linq;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using BEPUphysics;
using BEPUPlugin;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GTAttack.Camera;
using GTAttack.Core;
using GTAttack.Input;
using GTAttack.Logic;
using GTAttack.Sessions;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using BEPUPlugin.Components;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using SynapseGaming.LightingSystem.Components;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using BEPUphysics.BroadPhaseEntries;
using Indiefreaks.AceOnSteroids;
using Indiefreaks.AceOnSteroids.Layers;
using HDRExample.LiveSessions.Live;
using HDRExample.Vehicle;

namespace HDRExample.Screens
{
    public partial class Track1 : GameState
    {
        /// <summary>
        /// Free-look pan speed in units per second; at 60 frames per second dt is about 0.0167, so
        /// a frame pans about 1.67 units.
        /// </summary>
        const float moveScale = 100f;

        /// <summary>
        /// Latest free-look view matrix, produced by ProcessCameraInput on each Update while the
        /// editor is not attached.
        /// </summary>
        Matrix view = Matrix.Identity;
        /// <summary>
        /// World transform for the sky model, built once in Load and applied in RenderSky.
        /// </summary>
        Matrix skyboxWorld = Matrix.Identity;

        private SceneEnvironment environment;
        Model skybox;

        /// <summary>
        /// Cleared the first time the race reports Finished, so that the results timer is created
        /// only once.
        /// </summary>
        bool notfinished = true;

        /// <summary>
        /// Set by PauseSession and cleared by ResumeSession; Update opens the pause menu only while
        /// this is false.
        /// </summary>
        bool _paused;

        GamePauseMenuLayer _pauseMenuLayer;
        private InputManager input;


        /// <summary>
        /// True until the first Update has started the background music.
        /// </summary>
        private bool firstupdate = true;
        /// <summary>
        /// Absolute height of the overhead camera used in race styles other than Battle and Poker.
        /// </summary>
        private float upoffset = 125.0f;
		// Physics stuff
		private HDRExample.Vehicle.TrackManager trackmanager;
		/// <summary>
		/// Main camera; in split screen it renders the first player's half, and camera2 renders the
		/// second.
		/// </summary>
		private TargetCamera3D camera;
        private TargetCamera3D camera2;
		/// <summary>
		/// Physics boxes of the player cars; their positions are the chase cameras' targets.
		/// </summary>
		BEPUBox hull;
        BEPUBox hull2;
        
		//For 2d UI stuff
		SpriteBatch spriteBatch;

		/// <summary>
		/// HUD font; Load picks a split-screen variant when two views share the screen.
		/// </summary>
		SpriteFont RaceInfo;

		/// <summary>
		/// HUD strings for player one, filled in Update; they stay null until the first started
		/// Update, which is why Draw checks them for null.
		/// </summary>
		string Lap;

		string Best;

		string Current;

		string Position;
        string Pts;

        /// <summary>
        /// The same HUD strings for the second split-screen player.
        /// </summary>
        string Lap2;

        string Best2;

        string Current2;

        string Position2;
        string Pts2;

        /// <summary>
        /// Lap count and track number from the constructor; track is cast to Tracks when choosing
        /// the scene.
        /// </summary>
        public int laps;
        public int track;
        /// <summary>
        /// Scene to go to after the session closes, set by the results, restart and main-menu
        /// paths.
        /// </summary>
        public NextScene next;
        /// <summary>
        /// The current race screen, set in the constructor and cleared when Update begins exiting.
        /// </summary>
        public static Track1 Instance;

		/// <summary>
		/// Requests an exit; Update acts on it on its next call by closing the session.
		/// </summary>
		public bool NeedToExit;

		/// <summary>
		/// Background worker that runs only while a Live game is loading; Load starts it and joins
		/// it.
		/// </summary>
		Worker workerObject;
		System.Threading.Thread workerThread;

		/// <summary>
		/// The first mouse sample is skipped because the cursor has not yet been centred, so its
		/// offset would make the view jump.
		/// </summary>
		bool firstMouseSample = true;

		/// <summary>
		/// Free-look camera state; viewRotation holds yaw in X, pitch in Y and roll in Z.
		/// </summary>
		Vector3 viewPosition = new Vector3(86.5f, 11.2f, 57.0f);
		Vector3 viewRotation = new Vector3(-2.2f, 0.16f, 0.0f);
        /// <summary>
        /// View-projection of the main camera, refreshed on every started Update.
        /// </summary>
        public static Matrix ViewProjection = Matrix.Identity;

        /// <summary>
        /// Cleared when player one logs off; Update then requests an exit.
        /// </summary>
        bool playersignedin = true;

        /// <summary>
        /// Set once exiting has begun, so that later Updates return at once and the session is
        /// closed only once.
        /// </summary>
        bool returnimmediately;

        /// <summary>
        /// Set at the end of Load; Update logic and all drawing wait for it.
        /// </summary>
        public bool sessionstarted;

        /// <summary>
        /// Visibility wanted for the two HDRGame.screen overlays; Draw applies each one only while
        /// drawing its own view.
        /// </summary>
        public static bool screenvisible = false;
        public static bool screen2visible = false;

        /// <summary>
        /// Lifts each driver's name label 3 units above the car's origin.
        /// </summary>
        Vector3 nameoffset = new Vector3(0, 3, 0);

        SpriteFont playerfont;

        /// <summary>
        /// True when the next Draw renders the first view; split screen toggles it on every call.
        /// </summary>
        bool rendertop = true;
        
		/// <summary>
		/// Split screen is turned on only for SplitScreen games that are not Elimination, so a
		/// split-screen Elimination race uses a single full camera.
		/// </summary>
		public Track1(int t, int l)
            : base("Track1", Application.Instance,
                1280, 720, DetailPreference.Medium, DetailPreference.Medium)
        {
            HDRGame.useSplitScreen = HDRGame.gameType == GameType.SplitScreen && HDRGame.raceStyle != RaceStyle.Elimination;
            
            Instance = this;

            // Clears the active counts for car types 0 through 5 before a new race adds cars.
            for (int i = 0; i < 6; i++)
            {
                CarFactory.ActiveCounts[(CarType) i] = 0;
            }            

            sessionstarted = false;

            SunBurn.GetManager<ISessionManager>().SessionClosed += OnSessionClosed;
            
			laps = l;
            track = t;

            // The login and logoff handlers are removed again by the handlers themselves.
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff += PlayerLogOff;
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogin += OnPlayerSignIn;
		}

        /// <summary>
        /// Treats the logoff as fatal when player one is already gone or is the one logging off. It
        /// then clears playersignedin and unsubscribes both handlers, so later sign-in events are
        /// ignored.
        /// </summary>
        private void PlayerLogOff(Object sender, IdentifiedPlayerEventArgs e)
        {
            if (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) == null || e.IdentifiedPlayer.LogicalPlayerIndex == LogicalPlayerIndex.One)
            {
                playersignedin = false;
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= PlayerLogOff;
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogin -= OnPlayerSignIn;
            }
        }

        /// <summary>
        /// Any sign-in during a Live game ends the race and sets the network status back to the
        /// main menu; in other game types it does nothing.
        /// </summary>
        private void OnPlayerSignIn(Object sender, EventArgs e)
        {
            if (HDRGame.gameType == GameType.Live)
            {
                NeedToExit = true;
                GamePlayNetworkManager.Status = GameStatus.MainMenu;
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= PlayerLogOff;
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogin -= OnPlayerSignIn;
            }
        }

		/// <summary>
		/// Outside Live games the session is started here; Live games do not start it in this
		/// method.
		/// </summary>
		public override void Initialize()
		{
            if (HDRGame.gameType != GameType.Live)
            {
                SessionManager.CurrentSession.StartSession();
            }
		}

		/// <summary>
		/// Builds the race. The order matters: the track manager is registered before
		/// SetupTrackCollision fetches it into trackmanager, and trackmanager.Start must run before
		/// PlayerCar is read for the camera targets.
		/// </summary>
		public override void Load()
		{
			if (HDRGame.gameType == GameType.Live)
			{
                workerObject = new Worker();
                workerThread = new System.Threading.Thread(workerObject.DoWork);

                workerThread.Start();
                while (!workerThread.IsAlive) ;
			}

            if (HDRGame.raceStyle == RaceStyle.Poker)
            {
                CardTriggerComponent.ResetDictionary();
            }
            
            // Add the gameplay layers
            _pauseMenuLayer = new GamePauseMenuLayer(this)
            {
                IsVisible = false
            };
            // Use1 chooses between the two content managers; the fonts and music below use the
            // same choice.
            _pauseMenuLayer.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            AddLayer(_pauseMenuLayer);


            var trackManager = new HDRExample.Vehicle.TrackManager(SunBurn);
            SunBurn.AddManager(trackManager);

            spriteBatch = new SpriteBatch(Application.GraphicsDevice);

            playerfont = (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<SpriteFont>("Fonts/GuiFont");

			// Load environment
			environment = HDRGame.ContentRepository.Load<SceneEnvironment>("Environment/Environment");


			// Setup single camera
			if (!HDRGame.useSplitScreen)
			{
			    // A single camera uses the viewport's aspect ratio. In split screen each camera
			    // uses twice that ratio, which suits a view that is the full width and half the
			    // height.
			    camera = new TargetCamera3D(
			        Application.GraphicsDevice.Viewport.AspectRatio,
			        MathHelper.ToRadians(70),
			        .1f, environment.VisibleDistance);
			}
			else
			{
			    camera =
			        new TargetCamera3D(Application.GraphicsDevice.Viewport.AspectRatio*2,
			                           MathHelper.ToRadians(70),
			                           .1f, environment.VisibleDistance);

                camera2 = new TargetCamera3D(Application.GraphicsDevice.Viewport.AspectRatio * 2, MathHelper.ToRadians(70), .1f, environment.VisibleDistance);
                camera2.SceneEnvironment = environment;

			}
            camera.SceneEnvironment = environment;
            SunBurn.PostProcessManager.AddPostProcessor(HDRGame.HDR);

            var cameraManager = SunBurn.GetManager<ICameraManager>();
            cameraManager.Submit(camera);
		    if (HDRGame.useSplitScreen)
		    {
                cameraManager.SubmitSecondCamera(camera2);
		    }

			// Submit scene 
			Scene scene = null;

            // Only the four Tracks values choose a scene; any other number leaves scene null.
            switch ((Tracks)track)
            {
                case Tracks.Track1:
                    scene = HDRExample.Vehicle.SceneFactory.Track1Instance();
                    break;
                case Tracks.Track2:
                    scene = HDRExample.Vehicle.SceneFactory.Track2Instance();
                    break;
                case Tracks.Track3:
                    scene = HDRExample.Vehicle.SceneFactory.Track3Instance();
                    break;
                case Tracks.Track4:
                    scene = HDRExample.Vehicle.SceneFactory.Track4Instance();
                    break;
                default:
                    break;
            }

            BEPUPhysicsManager _physics = SunBurn.GetManager<BEPUPhysicsManager>();
            // Bodies from any earlier scene are cleared before the new scene is submitted.
            _physics.Clear();
			SunBurn.Submit(scene);
			SetupTrackCollision(scene);

            skybox = HDRGame.ContentRepository.Load<Model>("Models/skybox/skybox");
            // The sky is centred, turned upright with a -90 degree turn about X, and then turned
            // about Y.
            skyboxWorld =
                Matrix.CreateTranslation(new Vector3(0, 0, -5))* // local space center at sky box center
                Matrix.CreateRotationX(-MathHelper.PiOver2)*
                Matrix.CreateRotationY(-2.670354f);

			// Start ze countdown!!
			trackmanager.Start(scene, laps);

			// Setup camera to follow player
			hull = trackmanager.PlayerCar.ParentObject.Components.GetComponent<BEPUBox>(true);
			camera.TargetPosition = hull.PhysicsEntity.Position;

            if (HDRGame.useSplitScreen)
            {
                hull2 = trackmanager.PlayerCar2.ParentObject.Components.GetComponent<BEPUBox>(true);
                camera2.TargetPosition = hull2.PhysicsEntity.Position;
            }

			// UI stuff
			input = Application.Input;

            RaceInfo = (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<SpriteFont>(HDRGame.useSplitScreen ? "Fonts/LEDSplit" : "Fonts/LED");

            // Physics runs again, even if an earlier pause left it suspended.
            SunBurn.GetManager<BEPUPhysicsManager>().SuspendPhysics = false;

            CarFactory.SiraInstance();
            CarFactory.RemoveSira();
            CannonParticleComponent.getInstance(0);
            ResetLapParticleComponent.getInstance(0);
            MineParticleComponent.getInstance(0);
            InvertControlsParticleComponent.getInstance(0);
            InvertViewParticleComponent.getInstance(0);
            AbsorbComponent.getInstance(0);
            ShieldComponent.getInstance(0);
            
            // Forces a collection after the heavy loading, before the race starts.
            GC.Collect();
            if (HDRGame.gameType == GameType.Live)
            {
                GamePlayNetworkManager.Status = GameStatus.LevelLoaded;
            }
            // Set before base.Load, so that Update and Draw start working from the next frame.
            sessionstarted = true;
			base.Load();

            if (HDRGame.gameType == GameType.Live)
            {
                workerObject.RequestStop();
                workerThread.Join();
            }
		}

		/// <summary>
		/// Registers the track's collision group with the track manager, then builds its collision
		/// rules. The scene must contain an entity group named Track; the loop stops with index at
		/// the first match.
		/// </summary>
		private void SetupTrackCollision(Scene scene)
		{
			trackmanager = SunBurn.GetManager<HDRExample.Vehicle.TrackManager>();
			int index = 0;
			for (; index < scene.EntityGroups.Count; index++)
				if (scene.EntityGroups[index].Name == "Track")
				{
					break;
				}
			//Save the track's collision group for detecting collisions with the wheels
			foreach (ISceneEntity ent in scene.EntityGroups[index].Entities)
			{
				SceneObject so = (SceneObject)ent;

				// Only the first entity with a static mesh supplies the group, because every track
				// mesh is expected to share it.
				var bs = so.Components.GetComponent<BEPUStaticMesh>(false);
				if (bs != null)
				{
					BEPUphysics.CollisionRuleManagement.CollisionGroup group = (bs.PhysicsEntity as BroadPhaseEntry).CollisionRules.Group;
					trackmanager.AddTrackGroup(group);

					break;
				}
			}

			// Triggers are culled before the collision rules are created.
			trackmanager.cullTriggers();

			trackmanager.CreateCollisionRules();
		}
		
		/// <summary>
		/// Each frame: check for an exit, start the music once, move the free-look and race
		/// cameras, rebuild the HUD strings, open the pause menu when asked, and schedule the
		/// results once the race finishes.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
            // Hack for disconnected players

            if (!playersignedin || SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) == null)
            {
                // A missing player one also forces an exit, not only the logoff event.
                NeedToExit = true;
            }

            if (returnimmediately)
                return;

			if (NeedToExit)
			{
                returnimmediately = true;
                Instance = null;
                SunBurn.GetManager<ISessionManager>().CloseSession();
				
				return;
			}

			if (firstupdate)
			{
				// Play some crazy music!!
                System.Random r = new Random();
                // Next(6) returns 0 to 5, so one of Music/Song0 through Music/Song5 loops for the
                // race.
                MediaPlayer.Play((HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<Song>("Music/Song" + r.Next(6)));
				MediaPlayer.IsRepeating = true;

				firstupdate = false;

			}

            if (!SunBurn.Editor.EditorAttached)
            {
                this.view = ProcessCameraInput(gameTime);
            }

            if (sessionstarted)
            {
                if (HDRGame.raceStyle == RaceStyle.Battle || HDRGame.raceStyle == RaceStyle.Poker)
                {
                    // Battle and Poker use a chase camera on the player's hull, with Up flipped
                    // when that player's controls are inverted.
                    camera.TargetPosition = hull.PhysicsEntity.Position;
                    camera.Up = (trackmanager.PlayerCompetitor.Controller.IsInverted  ? -1 : 1) * Vector3.Up;

                    InputButtons playerButtons = SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input.Buttons;

                    if (playerButtons.Y.IsDown)
                    {
                        // While Y is held, the camera jumps 10 units ahead of the car and 4 units
                        // up, looking back at it.
                        camera.Position = hull.ParentObject.World.Translation +
                                      (hull.ParentObject.World.Forward)*10 + Vector3.Up*4;
                    }
                    else
                    {
                        // Otherwise each frame moves the camera 30 percent of the way to a point
                        // 10 units behind and 4 units up. A 10-unit gap shrinks to 7 and then to
                        // 4.9, so the smoothing depends on the frame rate.
                        camera.Position = Vector3.Lerp(camera.Position,
                                                       hull.ParentObject.World.Translation +
                                                       (hull.ParentObject.World.Backward)*10 + Vector3.Up*4, 0.3f);
                    }
                    if (HDRGame.useSplitScreen)
                    {
                        camera2.TargetPosition = hull2.PhysicsEntity.Position;
                        camera2.Up = (trackmanager.PlayerCompetitor2.Controller.IsInverted ? -1 : 1) * Vector3.Up;

                        // The second player's look-back button is read straight from the gamepad
                        // at HDRGame.Player2, not through the session input.
                        GamePadState gamepad = GamePad.GetState(HDRGame.Player2);
                        if (gamepad.IsConnected && GamePad.GetState(HDRGame.Player2).IsButtonDown(Buttons.Y))
                        {
                            camera2.Position = hull2.ParentObject.World.Translation +
                                          (hull2.ParentObject.World.Forward) * 10 + Vector3.Up * 4;
                        }
                        else
                        {
                            camera2.Position = Vector3.Lerp(camera2.Position,
                                                           hull2.ParentObject.World.Translation +
                                                           (hull2.ParentObject.World.Backward) * 10 + Vector3.Up * 4, 0.3f);
                        }
                    }

                }
                else
                {
                    // Other race styles use an overhead camera. It eases 10 percent per frame
                    // toward the leader, tilts its Up toward the leader's track section direction
                    // and holds a height of upoffset.
                    camera.TargetPosition = Vector3.Lerp(camera.TargetPosition, trackmanager.getFirstPlace().ParentObject.World.Translation, 0.1f);
                    camera.Up = Vector3.Lerp(camera.Up, trackmanager.getTrackSectionDirection(trackmanager.getFirstPlace().CurrentInterfaceNum), 0.1f);
                    camera.Position = Vector3.Lerp(camera.Position, new Vector3(camera.TargetPosition.X, upoffset, camera.TargetPosition.Z), 0.1f);
                }

                ViewProjection = camera.ViewMatrix * camera.ProjectionMatrix;

                if (HDRGame.raceStyle == RaceStyle.Battle)
                {
                    Lap = "LAP " + (trackmanager.PlayerCompetitor.CurrentLap) + "/" + trackmanager.GetTotalLaps();
                    // Times are cut to two decimals, not rounded: 12.3456 seconds becomes 1234 and
                    // then 12.34.
                    int time = (int)(trackmanager.PlayerCompetitor.BestLapTime * 100);
                    float temptime = time / 100f;
                    Best = "BEST LAP " + (temptime).ToString();
                    time = (int)(trackmanager.PlayerCompetitor.CurrentLapTime * 100);
                    temptime = time / 100f;
                    Current = "CURRENT LAP " + (temptime).ToString();
                    // Shown as the player's position out of the field size, for example POSITION
                    // 2/6.
                    Position = "POSITION " + (trackmanager.PlayerCompetitor.CurrentPosition) + "/" + (trackmanager.Competitors.Count);
                    if (HDRGame.useSplitScreen)
                    {
                        Lap2 = "LAP " + (trackmanager.PlayerCompetitor2.CurrentLap) + "/" + trackmanager.GetTotalLaps();
                        time = (int)(trackmanager.PlayerCompetitor2.BestLapTime * 100);
                        temptime = time / 100f;
                        Best2 = "BEST LAP " + (temptime).ToString();
                        time = (int)(trackmanager.PlayerCompetitor2.CurrentLapTime * 100);
                        temptime = time / 100f;
                        Current2 = "CURRENT LAP " + (temptime).ToString();
                        Position2 = "POSITION " + (trackmanager.PlayerCompetitor2.CurrentPosition) + "/" + (trackmanager.Competitors.Count);
                    }
                }
                else if (HDRGame.raceStyle == RaceStyle.Elimination)
                {
                    Pts = trackmanager.PlayerCompetitor.DriverName + " POINTS " + trackmanager.PlayerCompetitor.EliminationPoints;
                    // This checks the game type rather than useSplitScreen, because useSplitScreen
                    // is false for Elimination even when two players share the screen.
                    if (HDRGame.gameType == GameType.SplitScreen)
                    {
                        Pts2 = "PLAYER 2 POINTS " + trackmanager.PlayerCompetitor2.EliminationPoints;
                    }
                }
                else
                {
                    // Poker scores come from the total on the player car's PlayerCardComponent.
                    Pts = trackmanager.PlayerCompetitor.DriverName + " POINTS " + trackmanager.PlayerCompetitor.Controller.ParentObject.Components.GetComponent<PlayerCardComponent>(true).TotalScore;
                    if (HDRGame.useSplitScreen)
                    {
                        Pts2 = "PLAYER 2 POINTS " + trackmanager.PlayerCompetitor2.Controller.ParentObject.Components.GetComponent<PlayerCardComponent>(true).TotalScore;
                    }
                }

                // Either the system guide appearing or a Start release opens the pause menu while
                // the race is not paused.
                if (Guide.IsVisible && !_paused)
                {
                    ShowPauseMenu();
                }
                if (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input.Buttons.Start.IsReleased && !_paused)
                {
                    ShowPauseMenu();
                }

                if (trackmanager.GetRaceStatus() == HDRExample.Vehicle.RaceTrackManager_RaceStatus.Finished && notfinished)
                {
                    notfinished = false;
                    // Results are shown 5 seconds after the finish; the timer stops itself after
                    // its first tick.
                    GTAttack.Core.Timer.Create(5.0f, false, (tick) =>
                        {
                            OnRaceResults();
                            tick.Stop();
                        });
                }
            }
		}

		/// <summary>
		/// Renders one view per call. In split screen the first call draws camera's view and clears
		/// rendertop, and the next call draws camera2's view and sets it again. The HUD overlays
		/// are shown or hidden to match the view being drawn.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			if (SplashScreenGameComponent.DisplayComplete && sessionstarted)
			{
                if (rendertop)
                {
                    RenderSky(camera.SceneState);

                    SunBurn.RenderManager.Render();

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                    if (HDRGame.raceStyle == RaceStyle.Battle && Position != null)
                    {
                        // HUD lines are stacked from y = 100, each line's height plus 4 apart;
                        // with a 30-pixel font they sit at 100, 134, 168 and 202.
                        var height = RaceInfo.MeasureString(Position).Y;
                        spriteBatch.DrawString(RaceInfo, Position,
                            new Vector2(100, 100),
                            Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(RaceInfo, Lap, new Vector2(100, 100 + (height + 4)),
                            Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(RaceInfo, Best, new Vector2(100, 100 + (height + 4) * 2),
                            Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(RaceInfo, Current, new Vector2(100, 100 + (height + 4) * 3),
                            Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    }
                    else if (Pts != null)
                    {
                        spriteBatch.DrawString(RaceInfo, Pts,
                            new Vector2(100, 100),
                            Color.LightGreen, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        if (HDRGame.gameType == GameType.SplitScreen && HDRGame.raceStyle == RaceStyle.Elimination && Pts2 != null)
                        {
                            spriteBatch.DrawString(RaceInfo, Pts2, new Vector2(100, 130),
                                Color.LightGreen, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        }
                    }

                    var vp = camera.ViewMatrix * camera.ProjectionMatrix;
                    foreach (var competitor in trackmanager.Competitors)
                    {
                        // The player's own name is not drawn over their car, except in
                        // Elimination, where every driver is labelled.
                        if (competitor != trackmanager.PlayerCompetitor || HDRGame.raceStyle == RaceStyle.Elimination)
                        {
                            var world = competitor.Controller.ParentObject.World;
                            // The label point is transformed by the view-projection, and the code
                            // divides X and Y by Z itself. A point with negative Z is skipped, so
                            // no label is drawn for a car behind the camera.
                            var position = Vector3.Transform(world.Translation +
                                     nameoffset, vp);
                            if (position.Z >= 0)
                            {
                                var measure = playerfont.MeasureString(competitor.DriverName);
                                // Maps the divided coordinates from the range -1..1 to pixels,
                                // with Y flipped. The text is centred horizontally and sits above
                                // the point; a point at 0,0 lands in the middle of the screen.
                                var locate = new Vector2(
                                    ((position.X / position.Z + 1) / 2) * Application.GraphicsDevice.Viewport.Width -
                                    measure.X / 2,
                                    (1 - position.Y / position.Z) / 2 * Application.GraphicsDevice.Viewport.Height -
                                    measure.Y);
                                spriteBatch.DrawString(playerfont, competitor.DriverName,
                                                       locate, Color.Black);
                            }
                        }
                    }
                    spriteBatch.End();

                    // Only split screen hands the next Draw call to the second view; otherwise
                    // every call draws the first view.
                    if (HDRGame.useSplitScreen) rendertop = false;

                    // While the first view is drawn, only the first screen overlay may be shown,
                    // and in Poker only the first card screen.
                    if (HDRGame.gameType == GameType.SplitScreen && HDRGame.raceStyle != RaceStyle.Elimination)
                    {
                        HDRGame.screen.IsVisible = screenvisible;
                        HDRGame.screen2.IsVisible = false;
                        if (HDRGame.raceStyle == RaceStyle.Poker)
                        {
                            HDRGame.cardscreen2.IsVisible = false;
                            HDRGame.cardscreen.IsVisible = true;
                        }
                    }
                }
                else
                {
                    RenderSky(camera2.SceneState);

                    SunBurn.RenderManager.Render();

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                    if (HDRGame.raceStyle == RaceStyle.Battle && Position2 != null)
                    {
                        var height = RaceInfo.MeasureString(Position2).Y;
                        spriteBatch.DrawString(RaceInfo, Position2,
                            new Vector2(100, 100),
                            Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(RaceInfo, Lap2, new Vector2(100, 100 + (height + 4)),
                            Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(RaceInfo, Best2, new Vector2(100, 100 + (height + 4) * 2),
                            Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(RaceInfo, Current2, new Vector2(100, 100 + (height + 4) * 3),
                            Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    }
                    else if (Pts != null && HDRGame.raceStyle != RaceStyle.Elimination)
                    {
                        spriteBatch.DrawString(RaceInfo, Pts2,
                        new Vector2(100, 100),
                        Color.LightGreen, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    }

                    // Names are projected with camera2, and the second player's own car is left
                    // unlabelled.
                    var vp = camera2.ViewMatrix * camera2.ProjectionMatrix;
                    foreach (var competitor in trackmanager.Competitors)
                    {
                        if (competitor != trackmanager.PlayerCompetitor2 || HDRGame.raceStyle == RaceStyle.Elimination)
                        {
                            var position = Vector3.Transform(competitor.Controller.ParentObject.World.Translation +
                                     nameoffset, vp);
                            if (position.Z >= 0)
                            {
                                var measure = playerfont.MeasureString(competitor.DriverName);
                                var locate = new Vector2(
                                    ((position.X / position.Z + 1) / 2) * Application.GraphicsDevice.Viewport.Width -
                                    measure.X / 2,
                                    (1 - position.Y / position.Z) / 2 * Application.GraphicsDevice.Viewport.Height -
                                    measure.Y);
                                spriteBatch.DrawString(playerfont, competitor.DriverName,
                                                       locate, Color.Black);
                            }
                        }
                    }
                    spriteBatch.End();

                    // Hands the next Draw call back to the first view and shows only the second
                    // player's overlays.
                    rendertop = true;
                    if (HDRGame.raceStyle != RaceStyle.Elimination)
                    {
                        HDRGame.screen.IsVisible = false;
                        HDRGame.screen2.IsVisible = screen2visible;
                        if (HDRGame.raceStyle == RaceStyle.Poker)
                        {
                            HDRGame.cardscreen2.IsVisible = true;
                            HDRGame.cardscreen.IsVisible = false;
                        }
                    }
                }
                
			}
		}

		/// <summary>
		/// Draws the sky before the scene. If there is no sky model, the target, depth and stencil
		/// buffers are cleared to black instead.
		/// </summary>
		protected void RenderSky(ISceneState scenestate)
		{
			if (skybox == null)
			{
				Application.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
				return;
			}
			Application.GraphicsDevice.BlendState = BlendState.Opaque;
			// Depth is turned off so that the sky never hides the scene, and it is turned back to
			// the default after the sky is drawn. The other states set here are left as they are.
			Application.GraphicsDevice.DepthStencilState = DepthStencilState.None;
			Application.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
			Application.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicClamp;
			for (int i = 1; i < 8; i++)
				Application.GraphicsDevice.SamplerStates[i] = SamplerState.PointClamp;

			Matrix view = rendertop ? camera.ViewMatrix : camera2.ViewMatrix;
			// Removing the translation keeps the sky centred on the camera, so only turning the
			// view moves it.
			view.Translation = Vector3.Zero;

			foreach (ModelMesh mesh in skybox.Meshes)
			{
				foreach (Effect effect in mesh.Effects)
				{
					if (effect is BasicEffect)
					{
						BasicEffect basicEffect = (effect as BasicEffect);
						basicEffect.LightingEnabled = false;
						basicEffect.DiffuseColor = new Vector3(1.0f, 1.0f, 1.0f);
						basicEffect.View = view;
						basicEffect.World = skyboxWorld;
						basicEffect.Projection = rendertop ? camera.ProjectionMatrix : camera2.ProjectionMatrix;
					}
				}
				mesh.Draw();
			}

			Application.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
		}
		#region GameLoop Management

		/// <summary>
		/// Updates the free-look state from gamepad, mouse and keyboard while the window is active,
		/// and returns the resulting view matrix. A connected gamepad takes priority over the mouse
		/// and keyboard.
		/// </summary>
		public Matrix ProcessCameraInput(GameTime gameTime)
		{
            if (Application.IsActive)
            {
                GamePadState gamePad = GamePad.GetState(PlayerIndex.One);
                KeyboardState keyboard = Keyboard.GetState();
                MouseState mouse = Mouse.GetState();
                float dt = (float) gameTime.ElapsedGameTime.TotalSeconds;

                // rotation rate
                float theta = 3.0f*dt;

                // panning rate
                float pan = dt*moveScale;

                if (gamePad.IsConnected)
                {
                    // A full right trigger halves both the turn rate and the pan rate; without a
                    // gamepad, holding the right mouse button cuts panning to a quarter.
                    theta *= (1 - gamePad.Triggers.Right*.5f);
                    pan *= (1 - gamePad.Triggers.Right*.5f);
                }
                else if (mouse.RightButton == ButtonState.Pressed)
                {
                    pan *= 0.25f;
                }

                if (gamePad.IsConnected)
                {
                    viewRotation -= new Vector3(
                        gamePad.ThumbSticks.Right.X*theta,
                        gamePad.ThumbSticks.Right.Y*theta,
                        0);
                }
                else
                {
                    GraphicsDevice device = Application.GraphicsDevice;
                    int halfWidth = device.Viewport.Width/2;
                    int halfHeight = device.Viewport.Height/2;

                    if (!firstMouseSample)
                    {
                        // Mouse turning uses the cursor's offset from the screen centre, and the
                        // cursor is recentred every frame so each sample is a fresh offset.
                        viewRotation.X += MathHelper.ToRadians((halfWidth - mouse.X)*theta*1.5f);
                        viewRotation.Y -= MathHelper.ToRadians((halfHeight - mouse.Y)*theta*1.5f);
                    }
                    else
                    {
                        firstMouseSample = false;
                    }

                    Mouse.SetPosition(halfWidth, halfHeight);
                }
                // Pitch is held just short of straight up or down, so the look direction never
                // lines up with the Up vector used by CreateLookAt.
                const float rotationLimit = MathHelper.PiOver2 - 0.01f;
                if (viewRotation.Y > rotationLimit)
                {
                    viewRotation.Y = rotationLimit;
                }
                else if (viewRotation.Y < -rotationLimit)
                {
                    viewRotation.Y = -rotationLimit;
                }

                Quaternion viewQuaternion = Quaternion.CreateFromYawPitchRoll(
                    viewRotation.X, viewRotation.Y, viewRotation.Z);

                if (gamePad.IsConnected)
                {
                    // Pans in the camera's rotated frame; the left stick's X is negated so that
                    // pushing right moves the camera right.
                    viewPosition += Vector3.Transform(new Vector3(pan, 0, pan)
                                                      *new Vector3(-gamePad.ThumbSticks.Left.X, 0, gamePad.ThumbSticks.Left.Y),
                                                      viewQuaternion);
                }
                else
                {
                    var velocity = Vector3.Zero;

                    if (keyboard.IsKeyDown(Keys.W) || keyboard.IsKeyDown(Keys.Up))
                    {
                        velocity.Z += 1;
                    }
                    if (keyboard.IsKeyDown(Keys.S) || keyboard.IsKeyDown(Keys.Down))
                    {
                        velocity.Z -= 1;
                    }
                    if (keyboard.IsKeyDown(Keys.A) || keyboard.IsKeyDown(Keys.Left))
                    {
                        velocity.X += 1;
                    }
                    if (keyboard.IsKeyDown(Keys.D) || keyboard.IsKeyDown(Keys.Right))
                    {
                        velocity.X -= 1;
                    }

                    viewPosition += Vector3.Transform(new Vector3(pan, 0, pan)*velocity, viewQuaternion);
                }
            }
            // The cursor is hidden only while the window is active and no gamepad is connected,
            // because then the mouse steers the view.
            if (Application.IsActive && !GamePad.GetState(PlayerIndex.One).IsConnected)
            {
                Application.IsMouseVisible = false;
            }
            else
            {
                Application.IsMouseVisible = true;
            }

			return GetViewMatrix();
		}

		/// <summary>
		/// Looks from viewPosition one unit along the rotated Backward (+Z) axis, so zero rotation
		/// faces +Z.
		/// </summary>
		private Matrix GetViewMatrix()
		{
			Matrix rotation = Matrix.CreateFromYawPitchRoll(
				viewRotation.X,
				viewRotation.Y,
				viewRotation.Z
				);

			Vector3 target = viewPosition + Vector3.Transform(Vector3.Backward, rotation);

			return Matrix.CreateLookAt(viewPosition, target, Vector3.Up);
		}

		#endregion

		/// <summary>
		/// Opens the pause menu and pauses the race.
		/// </summary>
		public void ShowPauseMenu()
		{
			_pauseMenuLayer.Activate();
			PauseSession();
		}

		public void HidePauseMenu()
		{
			_pauseMenuLayer.Deactivate();
			ResumeSession();
		}

		/// <summary>
		/// Pause game
		/// </summary>
		public void PauseSession()
		{
            if (HDRGame.gameType != GameType.Live)
            {
			    _paused = true;

			    SunBurn.GetManager<BEPUPhysicsManager>().SuspendPhysics = true;

                System.Collections.ObjectModel.ReadOnlyCollection<GTAttack.Particles.ParticleSystem> particleSystems =
                    Application.SunBurn.GetManager<GTAttack.Particles.ParticleSystemManager>().ParticleSystems;
                for (int i = 0; i < particleSystems.Count; i++)
                {
                    particleSystems[i].Effect.Emitters[0].Enabled = false;
                }

			    trackmanager.PauseRace(true);
            }
        }

		/// <summary>
		/// Resume game
		/// </summary>
		public void ResumeSession()
		{
            if (HDRGame.gameType != GameType.Live)
            {
			    _paused = false;

			    SunBurn.GetManager<BEPUPhysicsManager>().SuspendPhysics = false;

                System.Collections.ObjectModel.ReadOnlyCollection<GTAttack.Particles.ParticleSystem> particleSystems =
                    Application.SunBurn.GetManager<GTAttack.Particles.ParticleSystemManager>().ParticleSystems;
                for (int i = 0; i < particleSystems.Count; i++)
                {
                    particleSystems[i].Effect.Emitters[0].Enabled = true;
                }

			    trackmanager.PauseRace(false);
            }
        }

        /// <summary>
        /// Fades to black over 1 second and closes the session after a 1-second timer, with next
        /// already set to the main menu.
        /// </summary>
        public void OnReturnToMainMenu()
        {
            Application.FadeOut(Color.Black, 1);
            next = NextScene.MainMenu;

            GTAttack.Core.Timer.Create(1, false, (tick) =>
            {
				Application.SunBurn.GetManager<ISessionManager>().CloseSession();
            });
        }

        /// <summary>
        /// Fades out slightly faster than the main-menu path, then closes the session one second
        /// later to move on to the results.
        /// </summary>
        public void OnRaceResults()
        {
            Application.FadeOut(Color.Black, 0.7f);
            next = NextScene.RaceResults;
            
            GTAttack.Core.Timer.Create(1, false, (tick) =>
            {
                Application.SunBurn.GetManager<ISessionManager>().CloseSession();
            });
        }

		/// <summary>
		/// Resets the competitors at once and closes the session after one second, without a fade,
		/// with next set to Track.
		/// </summary>
		public void OnRestartLevel()
		{
            next = NextScene.Track;

            SunBurn.GetManager<HDRExample.Vehicle.RaceManager>().ResetCompetitors();

            GTAttack.Core.Timer.Create(1, false, (tick) =>
            {
                Application.SunBurn.GetManager<ISessionManager>().CloseSession();
            });
		}


        ~Track1()
        {

        }
    }
}

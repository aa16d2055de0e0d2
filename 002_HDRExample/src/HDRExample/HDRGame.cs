/*
 * Sets up a racing game on the SunBurn engine. The constructor fills the per-car-type tables,
 * fixes the update rate at about 30 per second and creates three content managers.
 * InitializeSunBurn registers the engine managers and allocates the frame buffers, render targets
 * and preferences. LoadContent then builds the particle effects and HUD screens, applies those
 * preferences and hands control to the introduction game state. Results are kept in public static
 * fields so that code holding no instance can reach them through the class name. The HUD, particle
 * and HDR fields stay null until LoadContent has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Shadows;

using BEPUphysics;
using BEPUphysics.Entities;
using BEPUphysics.Collidables;

using BEPUPlugin;

using GTAttack.Core;
using GTAttack.Sessions;
using GTAttack.Input;
using GTAttack.Particles;
using Indiefreaks.AceOnSteroids;
using GTAttack.Camera;

using HDRExample.Storage;
using GTAttack.Sessions.Live;
using GTAttack.GUI;
using HDRExample;
using HDRExample.Vehicle;
using HDRExample.Screens;
using HDRExample.LiveSessions.Live;

namespace HDRExample
{
    /// <summary>
    /// Overrides the usual XNA game hooks: Initialize runs before LoadContent, and then Update and
    /// Draw are called every frame.
    /// </summary>
    public class HDRGame : Application
    {
        public static bool useSplitScreen = false;
        /// <summary>
        /// Gamepad index used for the second player; it is PlayerIndex.Two unless something
        /// reassigns it.
        /// </summary>
        public static PlayerIndex Player2 = PlayerIndex.Two;

        /// <summary>
        /// Loaded from the "Content" asset in LoadContent, so it is null before then.
        /// </summary>
        public static ContentRepository ContentRepository = null;

        /// <summary>
        /// These are the race defaults: a quick battle race of three laps on track index 0 with two
        /// players, both in Enzo cars. Because they are static, any assignment stays in force
        /// across game states until it is reassigned.
        /// </summary>
        public static GameType gameType = GameType.QuickRace;
        public static RaceStyle raceStyle = RaceStyle.Battle;

        public static int Laps = 3;
        public static int Track = 0;
        public static int PokerPoints = 160;
        public static int EliminationPoints = 5;
        public static int NumberOfPlayers = 2;
        public static HDRExample.Vehicle.CarType Car = HDRExample.Vehicle.CarType.Enzo;
        public static HDRExample.Vehicle.CarType Car2 = HDRExample.Vehicle.CarType.Enzo;

        /// <summary>
        /// All three ContentManagers read from the same "Content" root. Each XNA ContentManager
        /// caches its own assets, and its Unload releases everything it loaded at once. Assets
        /// loaded through one manager can therefore be freed without touching those loaded through
        /// another.
        /// </summary>
        public static ContentManager CManager1 = null;
        public static ContentManager CManager2 = null;
        public static bool Use1 = true;

        /// <summary>
        /// Each of these is built once in InitializeCarParticles during LoadContent and holds a
        /// single-emitter effect.
        /// </summary>
        public static ParticleSystem CarParticles = null;
        public static ParticleSystem CannonParticles = null;
        public static ParticleSystem MineParticles = null;
        public static ParticleSystem ResetLapParticles = null;
        public static ParticleSystem InvertViewParticles= null;
        public static ParticleSystem InvertControlsParticles = null;

        private const string userPreferencesFile = "UserPreferences.xml";

        /// <summary>
        /// In this class it only loads the menu song, so unloading it releases the theme without
        /// affecting any other asset.
        /// </summary>
        public static ContentManager MenuSongContent = null;
        public Song MainMenuSong { get; private set; }

        private SplashScreenGameComponent splashScreenGameComponent;
        /// <summary>
        /// Two frame-buffer sets and two render targets are all allocated in InitializeSunBurn at
        /// 1280 by 720. That size matches the preferred back buffer set there.
        /// </summary>
        public static FrameBuffers frameBuffers;
        public static FrameBuffers splitBuffers;
        public static RenderTarget2D first;
        public static RenderTarget2D second;

        /// <summary>
        /// Filled in InitializeSunBurn, but its settings reach the engine only through the
        /// SunBurn.ApplyPreferences call in LoadContent.
        /// </summary>
        private SystemPreferences preferences;

        /// <summary>
        /// Holds player one's pad state for the current and the previous frame. HandleInput
        /// refreshes both every Update, and comparing them shows a button that went down during
        /// this frame.
        /// </summary>
        private GamePadState padState, prevPadState;

        /// <summary>
        /// Weapon HUD panels built in IntializeWeaponGraphic. The fields ending in 2 are a separate
        /// copy with the same layout and position.
        /// </summary>
        public static Screen screen;
        public static Screen screen2;

        public static Label wname;
        public static Label wname2;

        public static Screen background;

        public static Screen needle;

        /// <summary>
        /// Stored as a field so that setting its Rotation turns the needle about the pivot set in
        /// InitializeSpeedo.
        /// </summary>
        public static Image needleimage;

        /// <summary>
        /// Card HUD panels built in InitializeCards, each with its own backing image and five
        /// cards. The second set repeats the first set's coordinates.
        /// </summary>
        public static Screen cardscreen;
        public static Screen cardscreen2;

        public static Image backinggui;
        public static Image backinggui2;

        public static ImageSheet[] cardsheet;
        public static ImageSheet[] cardsheet2;

        /// <summary>
        /// Media volume as a whole percentage from 0 to 100, taken once in the constructor.
        /// </summary>
        public static uint Volume { get; set; }

        /// <summary>
        /// Created at the start of LoadContent and null before it.
        /// </summary>
        public static HighDynamicRangePostProcessor HDR;

        /// <summary>
        /// The constructor runs before the graphics device exists, so it does only non-graphics
        /// setup. Textures and render targets are created later in InitializeSunBurn and
        /// LoadContent.
        /// </summary>
        public HDRGame()
            : base("Test", "Content")
        {
            // The loop casts the integers 0 to 5 to CarType, so it relies on those six values
            // being the car types. Each type starts with an active count of zero and an array of
            // four null SceneObject slots.
            for (int i = 0; i < 6; i++)
            {
                CarType carType = (CarType)i;
                CarFactory.ActiveCounts.Add(carType, 0);
                CarFactory.PlayerWheels.Add(carType, new SceneObject[4]);
            }

            SelectTrackGameState.InitializeStrings();

            Content.RootDirectory = "Content";

            // 333333 ticks of 100 ns each make 33.3333 ms. With IsFixedTimeStep on, Update is
            // therefore called about 30 times a second.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            IsFixedTimeStep = true;

            // MediaPlayer.Volume runs from 0 to 1. Scaling by 100 and capping at 100 gives a
            // percentage, and the cast drops the fraction. For example, 0.5 gives 50 and 0.456
            // gives 45.
            Volume = (uint)Math.Min(100, MediaPlayer.Volume * 100);

            //Content managers are used to enable loading of the game contents
            CManager1 = new ContentManager(Services, "Content");
            CManager2 = new ContentManager(Services, "Content");
            MenuSongContent = new ContentManager(Services, "Content");
        }

        public void PlayMainThemeSong()
        {
            // Returns early while a song plays, so calling this again from a menu does not
            // restart the theme from the beginning.
            if (MediaPlayer.State == MediaState.Playing) return;
            MediaPlayer.IsRepeating = true;
            // Load caches the song in MenuSongContent, so later calls return the same Song instead
            // of reading the asset again.
            MainMenuSong = MenuSongContent.Load<Song>("Music/MainMenuSong");
            MediaPlayer.Play(MainMenuSong);
            // The volume is set after Play, which forces it to 0.13 every time the theme starts.
            // That replaces any earlier level, including the one Volume was derived from in the
            // constructor.
            MediaPlayer.Volume = 0.13f;
        }

        private void PrepareDeviceSettings(object sender,
        PreparingDeviceSettingsEventArgs e)
        {
            e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.
            PreserveContents;
        }

        protected override void Initialize()
        {
            SunBurnInterface sunBurn = SunBurn;

            base.Initialize();
        }

        /// <summary>
        /// Registers the engine managers and creates the buffers and preferences that LoadContent
        /// later relies on.
        /// </summary>
        protected override void InitializeSunBurn()
        {
            // The splash screen is added as a game component first, before any engine manager is
            // registered.
            splashScreenGameComponent = new SplashScreenGameComponent(this);
            Components.Add(splashScreenGameComponent);

            SunBurn.Unload(); // clear any singletons

            // The editor, physics and GUI managers are registered before the defaults that
            // CreateDefaultManagers adds. Post-processing, camera, particle, race, save and
            // network managers are added after those defaults.
            SunBurn.AddManager(new SunBurnEditor(SunBurn));

            SunBurn.AddManager(new BEPUPhysicsManager(SunBurn, true));

            SunBurn.AddManager(new GuiManager(SunBurn));

            // Requests the deferred renderer and discrete collision for the default managers. The
            // BEPU physics manager registered above sits alongside them.
            SunBurn.CreateDefaultManagers(RenderingSystemType.Deferred, CollisionSystemType.Discrete, true);

            SunBurn.AddManager(new PostProcessManager(SunBurn));

            SunBurn.AddManager(new CameraManager(SunBurn));

            SunBurn.AddManager(new ParticleSystemManager(SunBurn));

            SunBurn.AddManager(new RaceManager(SunBurn));

            SunBurn.AddManager(new SaveManager(SunBurn));

            // Unlike the other managers, LiveSessionManager is given the game itself rather than
            // the SunBurn interface.
            SunBurn.AddManager(new LiveSessionManager(this));
            SunBurn.AddManager(new GamePlayNetworkManager(SunBurn));

            SunBurn.ShowConsole = true;

            frameBuffers = new FrameBuffers(1280, 720, DetailPreference.High, DetailPreference.High);
            splitBuffers = new FrameBuffers(1280, 720, DetailPreference.High, DetailPreference.High);

            // Both targets use a Color surface with a 24-bit depth buffer. They need
            // GraphicsDevice, which is why they are created here rather than in the constructor.
            first = new RenderTarget2D(this.GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, DepthFormat.Depth24);
            second = new RenderTarget2D(this.GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, DepthFormat.Depth24);

            // Set user preferences
            preferences = new SystemPreferences();

            // Lighting, effect, post-processing and shadow detail are all set to High, with
            // anisotropy 4, shadow quality 1 and moderate texture sampling.
            preferences.LightingDetail = DetailPreference.High;
            preferences.EffectDetail = DetailPreference.High;
            preferences.MaxAnisotropy = 4;
            preferences.PostProcessingDetail = DetailPreference.High;
            preferences.ShadowDetail = DetailPreference.High;
            preferences.ShadowQuality = 1;
            preferences.TextureSampling = SamplingPreference.Moderate;

            // The HUD positions below are hard-coded for this 1280 by 720 size; the speedometer,
            // for example, is placed from 1280 and 720. Changing the resolution means revisiting
            // those coordinates.
            Application.Graphics.PreferredBackBufferWidth = 1280;
            Application.Graphics.PreferredBackBufferHeight = 720;
        }

        /// <summary>
        /// Builds two identical weapon panels, each made of a button icon and a label, and leaves
        /// both hidden.
        /// </summary>
        private void IntializeWeaponGraphic()
        {
            Image image1 = new Image("Images/ButtonA");
            image1.Scale = new Vector2(0.6f, 0.6f);
            // The image is loaded before its Height is read, because that Height sizes the screen
            // created next.
            image1.LoadContent(null, Application.ContentManager);
            image1.IsVisible = true;

            // The panel is 200 pixels wide and as tall as the scaled icon. It sits at 105, 580.
            screen = new Screen(true, false, null, 200, image1.Height);
            screen.Add(image1);
            screen.X = 105;
            screen.Y = 580;

            // The label starts as a single space and is given its dark green color before it is
            // added.
            wname = new Label("Fonts/RaceText", " ");
            wname.LoadContent(null, Application.ContentManager);
            wname.IsVisible = true;
            // The label sits 7 pixels right of the icon's right edge and 20 pixels below its top.
            // For an icon at X 0 with width 60, the label's X is 67.
            wname.X = 7 + image1.X + image1.Width;
            wname.Y = image1.Y + 20;
            wname.TextColor = Color.DarkGreen;
            screen.Add(wname);

            // Both panels start hidden; nothing in this class makes them visible.
            screen.IsVisible = false;

            Image image2 = new Image("Images/ButtonA");
            image2.Scale = new Vector2(0.6f, 0.6f);
            image2.LoadContent(null, Application.ContentManager);
            image2.IsVisible = true;

            screen2 = new Screen(true, false, null, 200, image2.Height);
            screen2.Add(image2);
            screen2.X = 105;
            screen2.Y = 580;

            wname2 = new Label("Fonts/RaceText", " ");
            wname2.LoadContent(null, Application.ContentManager);
            wname2.IsVisible = true;
            wname2.X = 7 + image1.X + image2.Width;
            wname2.Y = image1.Y + 20;
            wname2.TextColor = Color.DarkGreen;
            screen2.Add(wname2);

            screen2.IsVisible = false;
        }

        /// <summary>
        /// Builds the speedometer dial and its needle as two separate screens, so the needle can
        /// rotate over the dial.
        /// </summary>
        private void InitializeSpeedo()
        {
            Image image2 = new Image("Images/Speedo");
            image2.LoadContent(null, Application.ContentManager);
            image2.IsVisible = true;

            background = new Screen(true, false, null, image2.Width, image2.Height);
            background.Add(image2);
            // The dial is anchored 100 pixels from the right edge and 50 from the bottom. For a
            // 300 by 200 image that gives X 880 and Y 470.
            background.X = 1280 - image2.Width - 100;
            background.Y = 720 - image2.Height - 50;

            needleimage = new Image("Images/Needle");
            needleimage.LoadContent(null, Application.ContentManager);
            needleimage.IsVisible = true;
            // Origin is the rotation pivot in texture pixels, so Rotation turns the needle about
            // that point. The start angle of -4 degrees is about -0.0698 radians.
            needleimage.Origin = new Vector2(145, 142.5f);
            needleimage.Rotation = MathHelper.ToRadians(-4.0f);

            needle = new Screen(true, false, null, needleimage.Width, needleimage.Height);
            needle.Add(needleimage);
            // The needle's position is fixed rather than derived from the dial's size. Changing
            // the Speedo image therefore means updating 1035 and 550 by hand.
            needle.X = 1035;
            needle.Y = 550;
        }

        /// <summary>
        /// Builds two card panels, each with a solid backing, five cards from the same sheet asset
        /// and a yellow lock icon.
        /// </summary>
        private void InitializeCards()
        {
            cardsheet = new ImageSheet[5];
            // The 64 by 64 backing texture is made at runtime, filled with aquamarine through
            // SetData and shared by both backing images.
            Texture2D tex = new Texture2D(GraphicsDevice, 64, 64);
            Color[] data = new Color[64 * 64];
            for (int pixel = 0; pixel < data.Length; pixel++)
            {
                data[pixel] = Color.Aquamarine;
            }
            tex.SetData(data);

            cardscreen = new Screen(true, false, null, 100, 400);
            
            backinggui = new Image(tex);
            // The scale stretches the 64-pixel texture to about 96 by 152 pixels (64 times 1.5,
            // and 64 times 2.37).
            backinggui.Scale = new Vector2(1.5f, 2.37f);
            backinggui.LoadContent(null, Application.ContentManager);
            cardscreen.Add(backinggui);
            backinggui.X = 322;
            backinggui.Y = 452;

            for (int i = 0; i < 5; i++)
            {
                cardsheet[i] = new ImageSheet("Images/CardSheet");
                cardsheet[i].Scale = new Vector2(0.02f, 0.067f);
                // Each card is loaded before its Width is read for the spacing below.
                cardsheet[i].LoadContent(null, Application.ContentManager);
                // The cards are spaced by their scaled width plus 15. For a width of 20, X is 330,
                // 365, 400, 435 and 470.
                cardsheet[i].X = 330+ (i)*(cardsheet[i].Width +15);
                cardsheet[i].Y = 460;
                cardscreen.Add(cardsheet[i]);
            }

            Image lock1 = new Image("Images/Lock");
            lock1.Color = Color.Yellow;
            lock1.Scale = new Vector2(0.5f);
            lock1.LoadContent(null, Application.ContentManager);
            // The lock's X uses the card spacing with a base of 310. For a card width of 20 that
            // gives 310 plus 5 times 35, which is 485.
            lock1.X = 310 + (5) * (cardsheet[0].Width + 15);
            lock1.Y = 460;

            cardscreen.Add(lock1);

            // The panel itself sits at the origin, and its elements are placed by their own
            // coordinates.
            cardscreen.X = 0;
            cardscreen.Y = 0;

            //for 2nd person cards
            cardsheet2 = new ImageSheet[5];
            // The second set builds fresh cards and a fresh backing image but reuses the
            // aquamarine texture made above.
            cardscreen2 = new Screen(true, false, null, 100, 400);

            backinggui2 = new Image(tex);
            backinggui2.Scale = new Vector2(1.5f, 2.37f);
            backinggui2.LoadContent(null, Application.ContentManager);
            cardscreen2.Add(backinggui2);
            backinggui2.X = 322;
            backinggui2.Y = 452;


            for (int i = 0; i < 5; i++)
            {
                cardsheet2[i] = new ImageSheet("Images/CardSheet");
                cardsheet2[i].Scale = new Vector2(0.02f, 0.067f);
                cardsheet2[i].LoadContent(null, Application.ContentManager);
                cardsheet2[i].X = 330 + (i) * (cardsheet2[i].Width + 15);
                cardsheet2[i].Y = 460;
                cardscreen2.Add(cardsheet2[i]);
            }

            Image lock2 = new Image("Images/Lock");
            lock2.Color = Color.Yellow;
            lock2.Scale = new Vector2(0.5f);
            lock2.LoadContent(null, Application.ContentManager);
            lock2.X = 310 + (5) * (cardsheet2[0].Width + 15);
            lock2.Y = 460;

            cardscreen2.Add(lock2);

            cardscreen2.X = 0;
            cardscreen2.Y = 0;
        }

        /// <summary>
        /// Creates the HDR processor and builds the particle effects and HUD screens through
        /// Application.ContentManager. It then applies the preferences prepared in
        /// InitializeSunBurn and loads the content repository. The introduction game state is
        /// loaded last, after every shared static has been built.
        /// </summary>
        protected override void LoadContent()
        {
            HDR = new HighDynamicRangePostProcessor();

            InitializeCarParticles();
            IntializeWeaponGraphic();
            InitializeSpeedo();
            InitializeCards();
            SunBurn.ApplyPreferences(preferences);

            Instance.EnableClearDevice = true;

            // Unlike the HUD and particle assets, this one is loaded through the game's Content
            // manager.
            ContentRepository = Content.Load<ContentRepository>(@"Content");

            LoadGameState(new IntroductionGameState(this), null);
            base.LoadContent();
        }
        protected override void UnloadContent()
        {
            // Makes the same SunBurn.Unload call that clears engine state at startup, and makes it
            // before the base class unloads.
            SunBurn.Unload();
            base.UnloadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // The pad state is sampled before base.Update runs the components and the active game
            // state.
            HandleInput();
            base.Update(gameTime);
        }
        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        private void HandleInput()
        {
            // The old state must be saved before the new one is read; in the reverse order both
            // would be equal and no fresh press could be seen.
            prevPadState = padState;

            padState = GamePad.GetState(PlayerIndex.One);
        }

        private bool IsButtonOrKeyPressed(Buttons button, Keys key)
        {
            return padState.IsButtonDown(button) && prevPadState.IsButtonUp(button);
        }

        protected override void OnExiting(Object sender, EventArgs args)
        {
            // Music is stopped after the base exit handling, and only if a song is playing.
            base.OnExiting(sender, args);

            if (MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Stop();
            }
        }

        /// <summary>
        /// Builds six single-emitter particle effects, each loading its texture through
        /// Application.ContentManager. Budget caps how many particles are alive at once, Term is
        /// each particle's lifetime in seconds, and ReleaseQuantity is the number of particles
        /// emitted per trigger.
        /// </summary>
        private static void InitializeCarParticles()
        {
            CarParticles = new ParticleSystem("");
            ProjectMercury.Emitters.PointEmitter newEmitter = new ProjectMercury.Emitters.PointEmitter();
            newEmitter.Name = "Smoke 1";
            // Smoke releases one particle per trigger with a 3-second life, so a budget of 200
            // covers a steady trail.
            newEmitter.Budget = (200);
            newEmitter.Term = 3;
            newEmitter.ReleaseQuantity = 1;
            newEmitter.Enabled = (true);
            newEmitter.BillboardStyle = (ProjectMercury.BillboardStyle.Rotate);
            newEmitter.ReleaseSpeed = new ProjectMercury.Range(0.2f, 0.2f);
            ProjectMercury.ColourRange colour = new ProjectMercury.ColourRange();
            colour.Blue = 1f;
            colour.Red = 1f;
            colour.Green = 1f;
            newEmitter.ReleaseColour = colour;
            newEmitter.ReleaseOpacity = new ProjectMercury.Range(1f, 1f);
            ProjectMercury.RotationRange rotation = new ProjectMercury.RotationRange();
            // Chains the assignments so yaw, pitch and roll all get 1.
            rotation.Yaw = rotation.Pitch = rotation.Roll = 1f;
            newEmitter.ReleaseRotation = rotation;
            newEmitter.ParticleTexture = GTAttack.Core.Application.ContentManager.Load<Texture2D>("Particles/Cloud001");
            newEmitter.ParticleTextureAssetPath = "Particles/Cloud001";

            ProjectMercury.Modifiers.DampingModifier dm = new ProjectMercury.Modifiers.DampingModifier();
            dm.DampingCoefficient = 0.95f;

            ProjectMercury.Modifiers.ScaleInterpolator2 si2 = new ProjectMercury.Modifiers.ScaleInterpolator2();
            // Each smoke particle doubles in size over its life, from 3.84 to 7.68.
            si2.InitialScale = 3.84f;
            si2.FinalScale = 7.68f;
            newEmitter.Modifiers.Add(si2);

            ProjectMercury.Modifiers.LinearGravityModifier grav = new ProjectMercury.Modifiers.LinearGravityModifier();
            // A constant upward push of 30 on Y makes the smoke drift up as it ages.
            grav.GravityVector = new Vector3(0, 30, 0);
            newEmitter.Modifiers.Add(grav);

            ProjectMercury.Modifiers.RotationModifier rm = new ProjectMercury.Modifiers.RotationModifier();
            rm.RotationRate = new Vector3(0, 0, 0.2f);
            newEmitter.Modifiers.Add(rm);

            ProjectMercury.Modifiers.OpacityInterpolator3 oi = new ProjectMercury.Modifiers.OpacityInterpolator3();
            // Opacity rises from 0.1 to 0.2 by 10 percent of the lifetime, which is 0.3 seconds of
            // the 3, then fades to 0.
            oi.InitialOpacity = 0.1f;
            oi.MedianOpacity = 0.2f;
            oi.FinalOpacity = 0f;
            oi.Median = 0.1f;
            newEmitter.Modifiers.Add(oi);

            // Alpha blending lets the smoke cover what lies behind it. The effects below use
            // additive blending, which only brightens.
            newEmitter.BlendMode = ProjectMercury.Emitters.EmitterBlendMode.Alpha;

            ProjectMercury.ParticleEffect _effect = new ProjectMercury.ParticleEffect();
            _effect.Emitters.Add(newEmitter);
            CarParticles.Effect = (_effect);

            //Cannon Ball
            CannonParticles = new ParticleSystem("");
            newEmitter = new ProjectMercury.Emitters.PointEmitter();
            newEmitter.Name = "Cannon 1";
            // With 10 particles per release and a 2-second life, a budget of 100 covers 10
            // overlapping releases.
            newEmitter.Budget = (100);
            newEmitter.Term = 2;
            newEmitter.ReleaseQuantity = 10;
            newEmitter.Enabled = (true);
            newEmitter.BillboardStyle = (ProjectMercury.BillboardStyle.Rotate);
            newEmitter.ReleaseSpeed = new ProjectMercury.Range(0, 1);
            colour = new ProjectMercury.ColourRange();
            colour.Blue = new ProjectMercury.Range(1f, 1f);
            // Blue is fixed at 1 while red and green range from 0 to 0.3, giving blue tones.
            colour.Red = new ProjectMercury.Range(0f, 0.3f);
            colour.Green = new ProjectMercury.Range(0f, 0.3f);
            newEmitter.ReleaseColour = colour;
            newEmitter.ReleaseOpacity = new ProjectMercury.Range(1f, 1f);
            rotation = new ProjectMercury.RotationRange();
            rotation.Yaw = rotation.Pitch = rotation.Roll = 0f;
            newEmitter.ReleaseRotation = rotation;
            newEmitter.ParticleTexture = GTAttack.Core.Application.ContentManager.Load<Texture2D>("Particles/Particle003");
            newEmitter.ParticleTextureAssetPath = "Particles/Particle003";

            ProjectMercury.Modifiers.ScaleInterpolator3 si3 = new ProjectMercury.Modifiers.ScaleInterpolator3();
            // Particles keep a scale of 11.4 until the midpoint of their life, 1 second of the 2,
            // then shrink to 0.
            si3.InitialScale = 11.4f;
            si3.MedianScale = 11.4f;
            si3.Median = 0.5f;
            si3.FinalScale = 0;
            newEmitter.Modifiers.Add(si3);

            newEmitter.BlendMode = ProjectMercury.Emitters.EmitterBlendMode.Additive;

            _effect = new ProjectMercury.ParticleEffect();
            _effect.Emitters.Add(newEmitter);
            CannonParticles.Effect = (_effect);

            //Mines
            MineParticles = new ParticleSystem("");
            newEmitter = new ProjectMercury.Emitters.PointEmitter();
            newEmitter.Name = "Mine 1";
            newEmitter.Budget = (100);
            newEmitter.Term = 2;
            newEmitter.ReleaseQuantity = 10;
            newEmitter.Enabled = (true);
            newEmitter.BillboardStyle = (ProjectMercury.BillboardStyle.Rotate);
            // A release speed of 0 keeps mine particles at the point where they were emitted.
            newEmitter.ReleaseSpeed = new ProjectMercury.Range(0, 0);
            colour = new ProjectMercury.ColourRange();
            colour.Blue = new ProjectMercury.Range(0f, 0f);
            // Red ranges from 1 down to 0 and blue is 0, giving red and dark tones.
            colour.Red = new ProjectMercury.Range(1f, 0f);
            colour.Green = new ProjectMercury.Range(0f, 0.3f);
            newEmitter.ReleaseColour = colour;
            newEmitter.ReleaseOpacity = new ProjectMercury.Range(1f, 1f);
            rotation = new ProjectMercury.RotationRange();
            rotation.Yaw = rotation.Pitch = rotation.Roll = 0f;
            newEmitter.ReleaseRotation = rotation;
            newEmitter.ParticleTexture = GTAttack.Core.Application.ContentManager.Load<Texture2D>("Particles/Particle006");
            newEmitter.ParticleTextureAssetPath = "Particles/Particle006";
            si3 = new ProjectMercury.Modifiers.ScaleInterpolator3();
            // Mine particles hold a scale of 6 until 70 percent of their life, which is 1.4
            // seconds, then shrink to 0.
            si3.InitialScale = 6f;
            si3.MedianScale = 6f;
            si3.Median = 0.7f;
            si3.FinalScale = 0;
            newEmitter.Modifiers.Add(si3);
            newEmitter.BlendMode = ProjectMercury.Emitters.EmitterBlendMode.Additive;

            _effect = new ProjectMercury.ParticleEffect();
            _effect.Emitters.Add(newEmitter);
            MineParticles.Effect = (_effect);

            //Reset Lap
            ResetLapParticles = new ParticleSystem("");
            newEmitter = new ProjectMercury.Emitters.PointEmitter();
            newEmitter.Name = "Reset Lap 1";
            newEmitter.Budget = (100);
            newEmitter.Term = 2;
            newEmitter.ReleaseQuantity = 10;
            newEmitter.Enabled = (true);
            newEmitter.BillboardStyle = (ProjectMercury.BillboardStyle.Rotate);
            newEmitter.ReleaseSpeed = new ProjectMercury.Range(0, 1);
            colour = new ProjectMercury.ColourRange();
            colour.Blue = new ProjectMercury.Range(0.5f, 0.1f);
            colour.Red = new ProjectMercury.Range(0f, 0f);
            // High green with some blue and no red gives green tones.
            colour.Green = new ProjectMercury.Range(1f, 0.3f);
            newEmitter.ReleaseColour = colour;
            newEmitter.ReleaseOpacity = new ProjectMercury.Range(1f, 1f);
            rotation = new ProjectMercury.RotationRange();
            rotation.Yaw = rotation.Pitch = rotation.Roll = 0f;
            newEmitter.ReleaseRotation = rotation;
            newEmitter.ParticleTexture = GTAttack.Core.Application.ContentManager.Load<Texture2D>("Particles/Particle003");
            newEmitter.ParticleTextureAssetPath = "Particles/Particle003";

            si3 = new ProjectMercury.Modifiers.ScaleInterpolator3();
            si3.InitialScale = 11.4f;
            si3.MedianScale = 11.4f;
            si3.Median = 0.5f;
            si3.FinalScale = 0;
            newEmitter.Modifiers.Add(si3);

            newEmitter.BlendMode = ProjectMercury.Emitters.EmitterBlendMode.Additive;

            _effect = new ProjectMercury.ParticleEffect();
            _effect.Emitters.Add(newEmitter);
            ResetLapParticles.Effect = (_effect);

            //Invert View
            InvertViewParticles = new ParticleSystem("");
            newEmitter = new ProjectMercury.Emitters.PointEmitter();
            newEmitter.Name = "Invert View 1";
            newEmitter.Budget = (100);
            newEmitter.Term = 2;
            newEmitter.ReleaseQuantity = 10;
            newEmitter.Enabled = (true);
            newEmitter.BillboardStyle = (ProjectMercury.BillboardStyle.Rotate);
            newEmitter.ReleaseSpeed = new ProjectMercury.Range(0, 1);
            colour = new ProjectMercury.ColourRange();
            colour.Blue = new ProjectMercury.Range(0f, 0f);
            // Equal red and green with no blue gives yellow tones.
            colour.Red = new ProjectMercury.Range(1f, 0.2f);
            colour.Green = new ProjectMercury.Range(1f, 0.2f);
            newEmitter.ReleaseColour = colour;
            newEmitter.ReleaseOpacity = new ProjectMercury.Range(1f, 1f);
            rotation = new ProjectMercury.RotationRange();
            rotation.Yaw = rotation.Pitch = rotation.Roll = 0f;
            newEmitter.ReleaseRotation = rotation;
            newEmitter.ParticleTexture = GTAttack.Core.Application.ContentManager.Load<Texture2D>("Particles/Particle003");
            newEmitter.ParticleTextureAssetPath = "Particles/Particle003";

            si3 = new ProjectMercury.Modifiers.ScaleInterpolator3();
            si3.InitialScale = 11.4f;
            si3.MedianScale = 11.4f;
            si3.Median = 0.5f;
            si3.FinalScale = 0;
            newEmitter.Modifiers.Add(si3);

            newEmitter.BlendMode = ProjectMercury.Emitters.EmitterBlendMode.Additive;

            _effect = new ProjectMercury.ParticleEffect();
            _effect.Emitters.Add(newEmitter);
            InvertViewParticles.Effect = (_effect);

            //Invert Controls
            InvertControlsParticles = new ParticleSystem("");
            newEmitter = new ProjectMercury.Emitters.PointEmitter();
            newEmitter.Name = "Invert Controls 1";
            // The budget here is 1000, ten times the others. At 10 particles per release it covers
            // 100 overlapping releases.
            newEmitter.Budget = (1000);
            newEmitter.Term = 2;
            newEmitter.ReleaseQuantity = 10;
            newEmitter.Enabled = (true);
            newEmitter.BillboardStyle = (ProjectMercury.BillboardStyle.Rotate);
            newEmitter.ReleaseSpeed = new ProjectMercury.Range(0, 1);
            colour = new ProjectMercury.ColourRange();
            colour.Blue = new ProjectMercury.Range(1f, 0.3f);
            // Red and blue with no green give magenta tones.
            colour.Red = new ProjectMercury.Range(1f, 0.3f);
            colour.Green = new ProjectMercury.Range(0f, 0f);
            newEmitter.ReleaseColour = colour;
            newEmitter.ReleaseOpacity = new ProjectMercury.Range(1f, 1f);
            rotation = new ProjectMercury.RotationRange();
            rotation.Yaw = rotation.Pitch = rotation.Roll = 0f;
            newEmitter.ReleaseRotation = rotation;
            newEmitter.ParticleTexture = GTAttack.Core.Application.ContentManager.Load<Texture2D>("Particles/Particle003");
            newEmitter.ParticleTextureAssetPath = "Particles/Particle003";

            si3 = new ProjectMercury.Modifiers.ScaleInterpolator3();
            si3.InitialScale = 11.4f;
            si3.MedianScale = 11.4f;
            si3.Median = 0.5f;
            si3.FinalScale = 0;
            newEmitter.Modifiers.Add(si3);

            newEmitter.BlendMode = ProjectMercury.Emitters.EmitterBlendMode.Additive;

            _effect = new ProjectMercury.ParticleEffect();
            _effect.Emitters.Add(newEmitter);
            InvertControlsParticles.Effect = (_effect);
        }
    }

}

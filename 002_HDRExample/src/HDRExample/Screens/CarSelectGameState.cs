/*
 * Runs the pre-race car picker for one player, or for two in split screen. Load builds the
 * cameras, HUD, scene and skybox. Each Update reads player one through the session input and
 * player two straight from the gamepad, turning D-pad presses into an index from 0 to 5 and easing
 * each camera toward that car. Confirming or backing out sets `back`, fades to black and hands off
 * through a timer callback that tears this state down and loads the next one. Draw renders one
 * view per call, alternating between the two cameras in split screen, and PlayerLogOff can tear
 * everything down early and return to the main menu.
 */
using System;
using System.Linq;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Input;
using GTAttack.Camera;
using GTAttack.Sessions;
using GTAttack.Logic;
using BEPUPlugin;
using HDRExample.Vehicle;
using Indiefreaks.AceOnSteroids;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GTAttack.Resources;
using GTAttack.Rendering;

using Color = Microsoft.Xna.Framework.Color;

using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;

using Indiefreaks.Xna;
using System.Diagnostics;


// Undisciplined Rush
// Ace On Steroids
namespace HDRExample.Screens
{
    /// <summary>
    /// GameState letting the players pick their car before a race.
    /// </summary>
    public class CarSelectGameState : GameState
    {
        #region Constants

        /// <summary>
        /// Free-camera speed in units per second; it is multiplied by the frame's elapsed seconds,
        /// so at 60 frames per second the camera moves about 100/60 ≈ 1.67 units per frame.
        /// </summary>
        const float moveScale = 100.0f;
        #endregion
        #region Fields
        // Rendering.
        SceneEnvironment environment;
        Scene scene;
        private Model skybox = null; // The model of the skybox to use.
        /// <summary>
        /// Selected car index, always kept in 0..5 by the wrap logic in Update; it indexes carnames
        /// and is cast to CarType on confirm. Car2 is the same for player two.
        /// </summary>
        private int Car;
        private int Car2;

        /// <summary>
        /// Points the camera eases toward each frame; Update recomputes them from the car index
        /// whenever the selection changes.
        /// </summary>
        private Vector3 targetposition;
        private Vector3 targetlook;
        private Vector3 targetposition2;
        private Vector3 targetlook2;

        private InputManager input;
        TargetCamera3D camera;
        TargetCamera3D camera2;

        /// <summary>
        /// The first mouse sample is skipped because the pointer has not yet been re-centred, so
        /// its offset would cause a jump.
        /// </summary>
        private bool firstMouseSample = true;
        /// <summary>
        /// Free-fly camera state: X of viewRotation is yaw and Y is pitch, both fed to
        /// CreateFromYawPitchRoll.
        /// </summary>
        Vector3 viewPosition = new Vector3(86.5f, 11.2f, 57);
        Vector3 viewRotation = new Vector3(-2.2f, 0.16f, 0);
        Matrix view = Matrix.Identity;
        Matrix skyboxWorld = Matrix.Identity; // Start with world space identity.

        private SpriteBatch spriteBatch;

        /// <summary>
        /// Stays true until the player confirms or backs out. In single-screen play choosing2 is
        /// never cleared.
        /// </summary>
        bool choosing = true;
        bool choosing2 = true;

        /// <summary>
        /// Cleared by PlayerLogOff. This stops Update, and makes any pending fade callback return
        /// without tearing down a second time.
        /// </summary>
        bool playersignedin = true;

        GTAttack.GUI.Image BButton;
        Label BLabel;
        GTAttack.GUI.Image AButton;
        Label ALabel;

        /// <summary>
        /// Display names indexed by Car and Car2, so the array needs six entries to match the 0..5
        /// wrap.
        /// </summary>
        string[] carnames;
        int viewportCenterX;
        int viewportCenterY;

        SpriteFont font;
        SpriteFont title;

        Screen screen;
        GamePadState previous2;
        /// <summary>
        /// Set as soon as any transition starts (back or race). It blocks all further selection
        /// input, so LoadPrevious or LoadTrack is started only once.
        /// </summary>
        bool back;
        /// <summary>
        /// Chooses which camera the next Draw call renders. It only toggles in split screen.
        /// </summary>
        bool drawtop = true;

        #endregion
        public CarSelectGameState()
            : base("Car Select", Application.Instance, 1280, 720,
            DetailPreference.Medium, DetailPreference.Medium)    // The name of this GameState
        {



            // Derived here, before Load reads it to decide how many cameras to build.
            HDRGame.useSplitScreen = HDRGame.gameType == GameType.SplitScreen;

            // Centre of the preferred back buffer, used to centre the car name horizontally in
            // Draw.
            this.viewportCenterX = Application.Graphics.PreferredBackBufferWidth / 2;
            this.viewportCenterY = Application.Graphics.PreferredBackBufferHeight / 2;
            this.carnames = new string[6];
            this.carnames[0] = "GT9";
            this.carnames[1] = "Atilog";
            this.carnames[2] = "Liga";
            this.carnames[3] = "Mumati";
            this.carnames[4] = "Pakas";
            this.carnames[5] = "Paralo";

            // Subscribed for the lifetime of this state. Each teardown path (LoadPrevious,
            // LoadTrack, PlayerLogOff) unsubscribes again.
            Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff +=
        new EventHandler<IdentifiedPlayerEventArgs>(PlayerLogOff);
        }
        #region CR Methods
        #region Initialize()
        public override void Initialize()
        {
            // Make any initialization calls here, before loading, etc.
        }

        #endregion
        #region Load()




        /// <summary>
        /// Content is loaded through whichever content manager HDRGame.Use1 selects. The teardown
        /// paths unload that manager and flip Use1, so the next state loads into the other one.
        /// </summary>
        public override void Load()
        {

            this.spriteBatch = new SpriteBatch(Application.GraphicsDevice);

            // Load a scene environment to use.
            environment = HDRGame.ContentRepository.Load<SceneEnvironment>("Environment/Environment");

            // Create a target camera using the aspect ratio of the set back buffer.
            if (HDRGame.useSplitScreen)
            {
                // The doubled aspect ratio suits a view half the viewport's height, since each
                // player gets one part of the screen.
                camera = new TargetCamera3D(Application.GraphicsDevice.Viewport.AspectRatio * 2, MathHelper.ToRadians(70), .1f, environment.VisibleDistance);
                camera2 = new TargetCamera3D(Application.GraphicsDevice.Viewport.AspectRatio * 2, MathHelper.ToRadians(70), .1f, environment.VisibleDistance);
                camera.SceneEnvironment = environment;
                camera2.SceneEnvironment = environment;
            }
            else
            {
                camera = new TargetCamera3D(Application.GraphicsDevice.Viewport.AspectRatio, MathHelper.ToRadians(70), .1f, environment.VisibleDistance);
                camera.SceneEnvironment = environment;
            }
            // The HDR post-processor is added here, and every teardown path removes it again
            // before leaving.
            SunBurn.PostProcessManager.AddPostProcessor(HDRGame.HDR);

            ICameraManager cameraManager = SunBurn.GetManager<ICameraManager>();
            cameraManager.Submit(camera);
            if (HDRGame.useSplitScreen)
            {
                // The second camera is only registered in split screen. camera2 stays null
                // otherwise, which is why every later use of it is guarded by useSplitScreen.
                cameraManager.SubmitSecondCamera(camera2);
            }
            scene = SceneFactory.CarSelectInstance();

            this.BButton = new Image(@"Images/ButtonB");
            this.BButton.Scale = new Vector2(.6f, .6f);
            // `Use1 ? CManager1 : CManager2` selects the content manager shared by this state. The
            // same expression is repeated for every asset so they can all be unloaded together.
            this.BButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            this.BButton.X = 105;
            this.BButton.Y = 580;
            this.BLabel = new Label("Fonts/RaceText", "BACK");
            this.BLabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            // Puts the label just right of the scaled button: X = 7 + 105 + button width, and Y 14
            // below the button's top.
            this.BLabel.X = 7 + this.BButton.X + this.BButton.Width;
            this.BLabel.Y = 14 + this.BButton.Y;
            this.BLabel.TextColor = Color.Red;

            this.AButton = new Image(@"Images/ButtonA");
            this.AButton.Scale = new Vector2(.6f, .6f);
            this.AButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            this.AButton.X = 500;
            this.AButton.Y = 580;
            this.ALabel = new Label("Fonts/RaceText", "RACE!");
            this.ALabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            this.ALabel.X = 7 + this.AButton.X + this.AButton.Width;
            this.ALabel.Y = 14 + this.AButton.Y;
            this.ALabel.TextColor = Color.Green;

            screen = new Screen(true, false, null);
            screen.X = 0;
            screen.Y = 0;
            screen.Add(this.BButton);
            screen.Add(this.BLabel);
            screen.Add(this.ALabel);
            screen.Add(AButton);

            // The split-screen font is chosen because each view has half the height.
            font = (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<SpriteFont>(HDRGame.useSplitScreen ? "Fonts/GuiFontSplit" : "Fonts/GuiFont");
            title = (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<SpriteFont>("Fonts/GuiFontBig");

            // Add screens to the game GUI.
            SunBurn.GetManager<IGuiManager>().AddScreen(screen);
            // Add the scene to the SunBurn Editor
            SunBurn.Submit(scene);

            // Load the skybox
            skybox = HDRGame.ContentRepository.Load<Model>(@"Models/skybox/skybox");
            // Set the skybox world orientation.
            skyboxWorld = Matrix.CreateTranslation(new Vector3(0, 0, -5)) * Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateRotationY(-MathHelper.Pi * 0.85f);


            // Starts on car 0, using the same formula as Update with Car = 0: eye at (5, -3.7,
            // -15) looking at (0, -6.7, 0).
            camera.TargetPosition = new Vector3(0, -6.7f, 0);
            camera.Position = new Vector3(5, -3.7f, -15);

            targetposition = new Vector3(5, -3.7f, -15);
            targetlook = new Vector3(0, -6.7f, 0);
            if (HDRGame.useSplitScreen)
            {
                camera2.TargetPosition = new Vector3(0, -6.7f, 0);
                camera2.Position = new Vector3(5, -3.7f, -15);
                targetposition2 = new Vector3(5, -3.7f, -15);
                targetlook2 = new Vector3(0, -6.7f, 0);
                // Seeds player two's previous pad state, so the first Update compares against a
                // real sample rather than a default one.
                previous2 = GamePad.GetState(HDRGame.Player2);
            }

            this.input = Application.Input;

            // Resumes physics simulation while this screen is shown.
            SunBurn.GetManager<BEPUPhysicsManager>().SuspendPhysics = false;

            base.Load();
        }
        /// <summary>
        /// Drops the HUD controls and disposes the screen's render target, then nulls the
        /// references. Only the teardown paths call it, after the GUI manager has been cleared.
        /// </summary>
        void ClearMemory()
        {
            screen.RemoveAll();
            if (screen._renderTarget2D != null)
            {
                screen._renderTarget2D.Dispose();
                screen._renderTarget2D = null;
            }
            screen = null;
            AButton = null;
            ALabel = null;
            BButton = null;
            BLabel = null;
        }

        ~CarSelectGameState()
        {
        }


        #endregion


        #endregion
        #region Input
        #region Update
        /// <summary>
        /// The free camera runs every frame when no editor is attached. Selection input only runs
        /// while player one is identified and signed in.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            #region cam
            if (!Application.SunBurn.Editor.EditorAttached)
            {
                view = this.ProcessCameraInput(gameTime);
            }
            #endregion
            // If player one is not identified, nothing else happens, including the camera easing
            // below.
            if (playersignedin && SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null)
            {


                if (!back)
                {
                    if (this.choosing)
                    {
                        PlayerInput playerInput = SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input;
                        // Acting on release instead of hold means one press moves exactly one car.
                        if (playerInput.Buttons.DpadRight.IsReleased)
                        {

                            Car++;
                            // Wraps right from the last car to the first: 5 + 1 = 6, and 6 % 6 =
                            // 0.
                            Car %= 6;
                            // Cars sit 10 units apart along negative X, and the camera keeps a
                            // fixed offset from each. For Car = 2 the eye goes to (-15, -3.7, -15)
                            // and the look target to (-20, -6.7, 0).
                            targetposition = new Vector3((Car * -10) + 5, -3.7f, -15);
                            targetlook = new Vector3((Car * -10), -6.7f, 0);
                        }

                        else if (playerInput.Buttons.DpadLeft.IsReleased)
                        {
                            // Wraps left from 0 to 5, since the modulo used above would give -1
                            // here.
                            Car--;
                            if (Car < 0)
                                Car = 5;
                            targetposition = new Vector3((Car * -10) + 5, -3.7f, -15);
                            targetlook = new Vector3((Car * -10), -6.7f, 0);
                        }

                        else if (playerInput.Buttons.A.IsReleased)
                        {
                            if (this.choosing)
                            {
                                this.choosing = false;
                                // Commits player one's pick globally, using the same index as
                                // carnames.
                                HDRGame.Car = (CarType)Car;
                            }
                        }
                        else if (playerInput.Buttons.B.IsReleased)
                        {
                            if (choosing)
                            {
                                choosing = false;
                                back = true;
                                // Starts the fade and delayed return. `back` is already true, so
                                // the remaining input handling is skipped from the next frame on.
                                LoadPrevious();

                            }
                        }
                    }
                    // Player two's pad is read raw each frame. A button counts as released when it
                    // was down in previous2 and is up now.
                    GamePadState current2 = GamePad.GetState(HDRGame.Player2);
                    if (playersignedin && SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null)
                    {
                        // Player two is handled only while the pad is connected. A disconnected
                        // pad leaves choosing2 true, so the race can't start in split screen.
                        if (HDRGame.useSplitScreen && !back && this.choosing2 && current2.IsConnected)
                        {

                            // This edge test against previous2 gives player two the same
                            // one-step-per-press behaviour that IsReleased gives player one.
                            if (previous2.IsButtonDown(Buttons.DPadRight) && current2.IsButtonUp(Buttons.DPadRight))
                            {

                                Car2++;
                                Car2 %= 6;
                                targetposition2 = new Vector3((Car2 * -10) + 5, -3.7f, -15);
                                targetlook2 = new Vector3((Car2 * -10), -6.7f, 0);
                            }

                            else if (previous2.IsButtonDown(Buttons.DPadLeft) && current2.IsButtonUp(Buttons.DPadLeft))
                            {
                                Car2--;
                                if (Car2 < 0)
                                    Car2 = 5;
                                targetposition2 = new Vector3((Car2 * -10) + 5, -3.7f, -15);
                                targetlook2 = new Vector3((Car2 * -10), -6.7f, 0);
                            }

                            else if (previous2.IsButtonDown(Buttons.A) && current2.IsButtonUp(Buttons.A))
                            {
                                if (this.choosing2)
                                {
                                    this.choosing2 = false;
                                    // Commits player two's car. In split screen, the race can only
                                    // start once both choosing flags are false.
                                    HDRGame.Car2 = (CarType)Car2;
                                }
                            }
                            else if (previous2.IsButtonDown(Buttons.B) && current2.IsButtonUp(Buttons.B))
                            {
                                if (!back)
                                {
                                    if (this.choosing2)
                                    {
                                        this.choosing2 = false;
                                        back = true;
                                        // Either player backing out sends both players back, since
                                        // `back` is shared.
                                        LoadPrevious();

                                    }
                                }
                            }
                        }
                    }

                    // Each frame moves 3% of the remaining distance, an exponential ease. About 23
                    // frames halve the gap (0.97^23 ≈ 0.5).
                    camera.TargetPosition = Vector3.Lerp(camera.TargetPosition, this.targetlook, .03f);
                    camera.Position = Vector3.Lerp(camera.Position, this.targetposition, .03f);
                    if (HDRGame.useSplitScreen)
                    {
                        // previous2 is stored after this frame's input checks, so the next frame
                        // can detect releases. It only runs in split screen, where the second pad
                        // is polled for selection.
                        previous2 = current2;
                        camera2.TargetPosition = Vector3.Lerp(camera2.TargetPosition, this.targetlook2, .03f);
                        camera2.Position = Vector3.Lerp(camera2.Position, this.targetposition2, .03f);
                    }
                    // In single screen only player one's confirmation is needed. In split screen
                    // both must confirm. Setting `back` before LoadTrack keeps this from firing
                    // again on later frames.
                    if ((!HDRGame.useSplitScreen && !choosing && !back) || (!choosing && !choosing2 && !back))
                    {

                        back = true;
                        LoadTrack();
                    }
                }

            }

        }

        /// <summary>
        /// Fades to black, then tears this state down inside the timer callback: GUI, scene, HDR,
        /// HUD, event handler, sprite batch and content. QuickRace and SplitScreen go back to track
        /// select, and other game types go to cup select.
        /// </summary>
        void LoadPrevious()
        {

            Application.FadeOut(Color.Black, 1.0f);
            // Teardown is deferred into the timer callback so the fade can play while this state
            // is still drawing.
            Timer.Create(1, false, delegate(Timer tick)
            {
                // A sign-out during the fade has already torn this screen down.
                if (!playersignedin)
                    return;

                SunBurn.GetManager<IGuiManager>().Clear();
                SunBurn.Clear();


                SunBurn.PostProcessManager.RemovePostProcessor(HDRGame.HDR);
                ClearMemory();
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= this.PlayerLogOff;
                this.spriteBatch.Dispose();
                spriteBatch = null;
                if (HDRGame.gameType == GameType.QuickRace || HDRGame.gameType == GameType.SplitScreen)
                {
                    (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                    // Flips the active content manager only after unloading the current one, so
                    // the next state loads into the other, empty manager.
                    HDRGame.Use1 = !HDRGame.Use1;
                    Application.LoadGameState(new SelectTrackGameState());
                }
                else
                {
                    (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                    HDRGame.Use1 = !HDRGame.Use1;
                    Application.LoadGameState(new CupSelectGameState());
                }




            });
        }
        /// <summary>
        /// Tears down the same way as LoadPrevious. Only QuickRace, Career and SplitScreen dispose
        /// the sprite batch, flip content managers and load Track1. Menu music is stopped and
        /// unloaded for every game type.
        /// </summary>
        void LoadTrack()
        {

            Application.FadeOut(Color.Black, 1.0f);
            Timer.Create(1, false, delegate(Timer tick)
            {
                if (!playersignedin)
                    return;

                SunBurn.GetManager<IGuiManager>().Clear();
                SunBurn.Clear();


                SunBurn.PostProcessManager.RemovePostProcessor(HDRGame.HDR);
                ClearMemory();
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= this.PlayerLogOff;


                if (HDRGame.gameType == GameType.QuickRace || HDRGame.gameType == GameType.Career || HDRGame.gameType == GameType.SplitScreen)
                {
                    this.spriteBatch.Dispose();
                    spriteBatch = null;
                    (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                    HDRGame.Use1 = !HDRGame.Use1;
                    Application.LoadGameState(new Track1(HDRGame.Track, HDRGame.Laps));
                }

                // The menu song is stopped and unloaded on the way into a race, regardless of game
                // type.
                MediaPlayer.Stop();
                HDRGame.MenuSongContent.Unload();




            });
        }


        /// <summary>
        /// Only acts when player one is gone or is the one signing out, so a second player's
        /// sign-out is ignored. It sets playersignedin first so a pending fade callback returns
        /// early, then does a fuller teardown that also unloads objects and lights, closes the
        /// session and goes to the main menu.
        /// </summary>
        void PlayerLogOff(object sender, IdentifiedPlayerEventArgs e)
        {

            if (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) == null ||
                e.IdentifiedPlayer.LogicalPlayerIndex == LogicalPlayerIndex.One)
            {
                this.playersignedin = false;
                SunBurn.GetManager<IGuiManager>().Clear();
                SunBurn.ObjectManager.Unload();
                SunBurn.LightManager.Unload();

                SunBurn.Clear();


                SunBurn.PostProcessManager.RemovePostProcessor(HDRGame.HDR);
                ClearMemory();
                this.spriteBatch.Dispose();
                spriteBatch = null;
                Application.SunBurn.GetManager<ISessionManager>().CloseSession();
                Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= this.PlayerLogOff;
                Application.LoadGameState(new MainMenuGameState(Application.Instance, false));
            }
        }
        #endregion
        #region Draw


        #region para
        /// <summary>
        /// Each call renders a single view. In split screen drawtop flips every call, so
        /// consecutive calls render player one's camera with Car's name, then player two's camera
        /// with Car2's name.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (this.drawtop)
            {
                string DialogueText = "SELECT CAR";
                RenderSky(this.camera.SceneState);
                SunBurn.RenderManager.Render();
                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                // Centres the name horizontally: x = centreX − width/2. On a 1280-wide buffer, a
                // 100-pixel name starts at 640 − 50 = 590.
                this.spriteBatch.DrawString(font, carnames[Car], new Vector2(viewportCenterX - (font.MeasureString(this.carnames[Car]).X / 2), viewportCenterY + 100), Color.Red);
                // The title is centred on a fixed 640, which is the centre of the 1280-wide base
                // resolution passed to the constructor.
                this.spriteBatch.DrawString(title, DialogueText, new Vector2(640 - (title.MeasureString(DialogueText).X / 2), 150), Color.White);
                this.spriteBatch.End();
                if (HDRGame.useSplitScreen)
                {
                    this.drawtop = false;
                }
            }
            else
            {

                string DialogueText = "SELECT CAR";
                RenderSky(this.camera2.SceneState);
                SunBurn.RenderManager.Render();
                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                this.spriteBatch.DrawString(font, carnames[Car2], new Vector2(viewportCenterX - (font.MeasureString(this.carnames[Car2]).X / 2), viewportCenterY + 100), Color.Red);
                this.spriteBatch.DrawString(title, DialogueText, new Vector2(640 - (title.MeasureString(DialogueText).X / 2), 150), Color.White);
                this.spriteBatch.End();
                this.drawtop = true;
            }
        }
        #endregion
        #region RenderSkybox()
        /// <summary>
        /// Draws the skybox behind the scene. With a skybox loaded, only depth and stencil are
        /// cleared, because the sky covers the colour buffer. Without one, the target is also
        /// cleared to black.
        /// </summary>
        protected void RenderSky(ISceneState scenestate)
        {
            if (skybox == null) // If we haven't loaded a skybox, just clear to black.
            {
                Application.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, Color.Black, 1.0f, 0);
                return;
            }
            Application.GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Stencil, Color.Black, 1.0f, 0);

            Application.GraphicsDevice.BlendState = BlendState.Opaque;
            // Depth is turned off so the sky writes no depth and can't hide the scene drawn after
            // it. Default depth is restored at the end.
            Application.GraphicsDevice.DepthStencilState = DepthStencilState.None;
            Application.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            Application.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicClamp;
            // Sampler 0 uses anisotropic clamp, and slots 1 to 7 are reset to point clamp.
            for (int i = 1; i < 8; i++)
            {
                Application.GraphicsDevice.SamplerStates[i] = SamplerState.PointClamp;
            }

            // Get the camera matrix without the position so our skybox stays centered around our camera.
            Matrix view = camera.ViewMatrix;
            // Zeroing the translation keeps only the camera's rotation, so the sky never gets
            // closer as the camera moves.
            view.Translation = Vector3.Zero;

            // Process each part of the skybox model individually.
            foreach (var mesh in skybox.Meshes)
            {
                foreach (var effect in mesh.Effects)
                {

                    // Only BasicEffect parts get lighting off and the current matrices. Other
                    // effects are drawn with whatever parameters they already hold.
                    if (effect is BasicEffect)
                    {
                        BasicEffect skyboxEffect = effect as BasicEffect;

                        skyboxEffect.LightingEnabled = false;
                        skyboxEffect.DiffuseColor = new Vector3(1, 1, 1);
                        skyboxEffect.View = view;
                        skyboxEffect.World = skyboxWorld;
                        skyboxEffect.Projection = camera.ProjectionMatrix;
                    }

                }
                mesh.Draw();

            }
            // Restores default depth testing for the rendering that follows.
            Application.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }
        #endregion

        #endregion
        #endregion
        #region Camera

        /// <summary>
        /// Moves a free-fly camera from player one's gamepad, or from keyboard and mouse when no
        /// pad is connected. Input is only read while the window is active, but a view matrix is
        /// always returned.
        /// </summary>
        public Matrix ProcessCameraInput(GameTime gameTime)
        {
            // Retrieve gamepad status.
            if (Application.IsActive)
            {
                GamePadState gamepadState = GamePad.GetState(PlayerIndex.One);
                KeyboardState keyboardState = Keyboard.GetState();
                MouseState mouseState = Mouse.GetState();

                // Elapsed seconds make rotation and movement frame-rate independent. The base turn
                // rate is 3 radians per second.
                float scale = (float)gameTime.ElapsedGameTime.TotalSeconds;
                float angleScale = 3.0f * scale;
                float linearVelocity = scale * moveScale;

                if (gamepadState.IsConnected)
                {
                    // A fully pressed right trigger halves both speeds: 1 − 1 × 0.5 = 0.5.
                    angleScale *= 1 - (gamepadState.Triggers.Right * .5f);
                    linearVelocity *= 1 - (gamepadState.Triggers.Right * .5f);
                }
                else if (mouseState.RightButton == ButtonState.Pressed)
                {
                    // Holding the right mouse button slows movement to a quarter, without
                    // affecting rotation speed.
                    linearVelocity *= 0.25f;
                }

                // Update rotation from input.
                if (gamepadState.IsConnected)
                {
                    // Right-stick deflection is subtracted from yaw and pitch, so pushing the
                    // stick right turns with negative yaw.
                    viewRotation -= new Vector3(gamepadState.ThumbSticks.Right.X * angleScale,
                        gamepadState.ThumbSticks.Right.Y * angleScale, 0);
                }
                else
                {
                    GraphicsDevice device = Application.GraphicsDevice;
                    // Get center of the screen
                    int viewportCenterX = device.Viewport.Width / 2;
                    // Mouse-look measures the pointer's offset from the viewport centre, then
                    // re-centres the pointer, so each frame sees only new movement.
                    int viewportCenterY = device.Viewport.Height / 2;

                    if (firstMouseSample == false)
                    {
                        // Calculate direction from mouse
                        viewRotation.X += MathHelper.ToRadians((viewportCenterX - mouseState.X) * angleScale * 1.5f);
                        // The pixel offset is scaled by angleScale × 1.5 and then converted from
                        // degrees to radians.
                        viewRotation.Y -= MathHelper.ToRadians((viewportCenterY - mouseState.Y) * angleScale * 1.5f);
                    }
                    else
                        firstMouseSample = false;

                    // Reset mouse to center
                    Mouse.SetPosition(viewportCenterX, viewportCenterY);
                }
                // Limit vertical angle
                if (viewRotation.Y > MathHelper.PiOver2 - 0.01f)
                    viewRotation.Y = MathHelper.PiOver2 - 0.01f;
                else if (viewRotation.Y < -(MathHelper.PiOver2 - 0.01f))
                    viewRotation.Y = -(MathHelper.PiOver2 - 0.01f);

                // Update view position from input.
                Quaternion currentOrientation = Quaternion.CreateFromYawPitchRoll(viewRotation.X, viewRotation.Y, viewRotation.Z);

                // The left stick's X is negated so that pushing right moves toward negative X in
                // camera space.
                if (gamepadState.IsConnected)
                {
                    // Note that we're using viewPosition here but we could have very well used the camera.Position if we had started from the camera.
                    viewPosition += Vector3.Transform(
                        new Vector3(linearVelocity, 0, linearVelocity) * new Vector3(-gamepadState.ThumbSticks.Left.X, 0, gamepadState.ThumbSticks.Left.Y),
                        currentOrientation);
                }
                else
                {
                    // W/Up and S/Down move along Z, and A/Left and D/Right move along X. Opposite
                    // keys cancel to zero.
                    Vector3 keyboardDirection = Vector3.Zero;
                    if (keyboardState.IsKeyDown(Keys.W) || keyboardState.IsKeyDown(Keys.Up))
                        keyboardDirection.Z += 1;
                    if (keyboardState.IsKeyDown(Keys.S) || keyboardState.IsKeyDown(Keys.Down))
                        keyboardDirection.Z -= 1;
                    if (keyboardState.IsKeyDown(Keys.A) || keyboardState.IsKeyDown(Keys.Left))
                        keyboardDirection.X += 1;
                    if (keyboardState.IsKeyDown(Keys.D) || keyboardState.IsKeyDown(Keys.Right))
                        keyboardDirection.X -= 1;

                    // The step is scaled by linearVelocity and rotated into the camera's
                    // orientation, so movement follows where the camera faces.
                    viewPosition += Vector3.Transform(new Vector3(linearVelocity, 0, linearVelocity) * keyboardDirection, currentOrientation);
                }
            }

            // Determine whether the mouse pointer should be visible.
            Application.IsMouseVisible = !Application.IsActive || GamePad.GetState(PlayerIndex.One).IsConnected;
            // The pointer is shown when the window is inactive or a pad is connected, and hidden
            // during mouse-look.
            return GetViewMatrix();
        }

        /// <summary>
        /// Builds the free camera's view matrix from viewPosition and viewRotation.
        /// </summary>
        private Matrix GetViewMatrix()
        {
            Matrix cameraRotation = Matrix.CreateFromYawPitchRoll(viewRotation.X, viewRotation.Y, viewRotation.Z);
            // The camera looks along Vector3.Backward (+Z) rotated by yaw and pitch. With zero
            // rotation, the look point is viewPosition + (0, 0, 1).
            Vector3 lookAt = viewPosition + Vector3.Transform(Vector3.Backward, cameraRotation);
            return Matrix.CreateLookAt(viewPosition, lookAt, Vector3.Up);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Calls PauseSession, whose body is empty; ResumeSession is empty as well.
        /// </summary>
        public void ShowPauseMenu()
        {
            this.PauseSession();
        }

        public void PauseSession()
        {
        }

        public void ResumeSession()
        {
        }

        #endregion
    }
}

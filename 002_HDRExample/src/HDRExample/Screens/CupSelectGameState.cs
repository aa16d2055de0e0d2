/*
 * Runs the cup-selection screen: the player steps through cups with the D-pad while the camera
 * glides to each one, then starts, continues or restarts a cup, or goes back to the main menu. The
 * constructor fills the six cup names, hooks player logoff and reads the farthest cup reached,
 * which bounds the cup index. Load builds the camera, scene, skybox, HDR post-processor, the
 * B/BACK hint and two menus, and shows the continue/restart menu or the start menu depending on
 * whether the shown cup is in progress. Every exit path unhooks its handlers before leaving. Every
 * path except logoff then fades to black and tears everything down in a one-second timer before
 * loading the next state. Draw renders the skybox, the scene and the current cup's name.
 */
namespace HDRExample.Screens
{
    using BEPUPlugin;
    using GTAttack;
    using GTAttack.Camera;
    using GTAttack.Core;
    using GTAttack.GUI;
    using GTAttack.Input;
    using GTAttack.Sessions;
    using Indiefreaks.AceOnSteroids;
    using HDRExample;
    using HDRExample.Vehicle;
    using HDRExample.UI.Menus;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using SynapseGaming.LightingSystem.Core;
    using SynapseGaming.LightingSystem.Rendering;
    using System;

    public class CupSelectGameState : GameState
    {
        /// <summary>
        /// The first mouse frame adds no rotation because the cursor has not yet been centered;
        /// every later frame measures its offset from the center and then re-centers it.
        /// </summary>
        private bool firstMouseSample = true;
        /// <summary>
        /// Free-camera speed in units per second; at 60 updates per second the elapsed time is
        /// about 0.0167 s, so each frame moves about 1.67 units.
        /// </summary>
        private const float moveScale = 100f;
        private IGuiManager gui;
        private SceneEnvironment environment;
        private IScene scene;        
        private Model skybox;
        /// <summary>
        /// Highest selectable cup index; the D-pad wraps Cup within 0..farthestcup.
        /// </summary>
        int farthestcup;
        /// <summary>
        /// Index into CupNames and, cast, a Cups value; it starts at the default 0, and Draw reads
        /// CupNames[Cup], so it must stay within 0..5.
        /// </summary>
        int Cup;
        /// <summary>
        /// Camera destination and look-at point that Update eases toward; both use x = Cup * -2.
        /// </summary>
        Vector3 targetposition;
        Vector3 targetlook;
        private InputManager input;
        private TargetCamera3D camera;

        private SpriteBatch spriteBatch;
        Image BButton;
        Label BLabel;
        SpriteFont font;
        string[] CupNames;

        /// <summary>
        /// Free-fly camera state for ProcessCameraInput: viewRotation X is yaw, Y is pitch and Z is
        /// roll, in radians.
        /// </summary>
        Vector3 viewPosition = new Vector3(86.5f, 11.2f, 57);
        Vector3 viewRotation = new Vector3(-2.2f, .16f, 0);
        private Matrix view = Matrix.Identity;
        private Matrix projection = Matrix.Identity;
        private Matrix skyboxWorld = Matrix.Identity;
        private RaceManager manager;
        /// <summary>
        /// True until a leave path starts; it gates the B button so only one return to the menu is
        /// queued.
        /// </summary>
        private bool choosing = true;

        SelectCupMenu selectcupmenu;
        ContinueCupMenu continuemenu;
        GTAttack.GUI.Screen screen;
        /// <summary>
        /// Cleared by PlayerLogOff so that Update stops reading input and touching torn-down
        /// objects.
        /// </summary>
        bool playersignedin = true;

        public CupSelectGameState()
            : base("Cup Select", Application.Instance, 1280, 720, DetailPreference.Medium, DetailPreference.Medium)
        {
            this.gui = SunBurn.GetManager<IGuiManager>(true);
            // Entry order must match the Cups values, because Cup is used both as this index and
            // as the cast cup.
            this.CupNames = new string[6];
            CupNames[0] = "BATTLE CUP";
            CupNames[1] = "BATTLE CUP ENDURANCE";
            CupNames[2] = "ELIMINATION CUP";
            CupNames[3] = "ELIMINATION CUP ENDURANCE";
            CupNames[4] = "POKER CUP";
            CupNames[5] = "POKER CUP ENDURANCE";
            // Every leave path unsubscribes with a fresh delegate of the same method; this removes
            // the handler because delegates with the same target and method compare equal.
            Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff += new EventHandler<IdentifiedPlayerEventArgs>(this.PlayerLogOff);
            farthestcup = (int)SunBurn.GetManager<RaceManager>(true).FarthestCup;//Get highest cup value
        }

        /// <summary>
        /// Removes children from the continue menu, the select menu and the hint screen, disposes
        /// and nulls each render target, and drops the references. It relies on Load having built
        /// all three. It is only called from the leave timers and from PlayerLogOff.
        /// </summary>
        private void ClearMemory()
        {
            //Remove all those things!
            continuemenu.RemoveAll();
            if (continuemenu._renderTarget2D != null)
            {
                continuemenu._renderTarget2D.Dispose();
                continuemenu._renderTarget2D = null;
            }
            this.continuemenu = null;
            selectcupmenu.RemoveAll();
            if (selectcupmenu._renderTarget2D != null)
            {
                selectcupmenu._renderTarget2D.Dispose();
                selectcupmenu._renderTarget2D = null;
            }
            this.selectcupmenu = null;
            screen.RemoveAll();
            if (screen._renderTarget2D != null)
            {
                screen._renderTarget2D.Dispose();
                screen._renderTarget2D = null;
            }
            this.screen = null;
            this.BLabel = null;
            this.BButton = null;
        }



        public override void Initialize()
        {}

        public override void Load()
        {
            this.manager = SunBurn.GetManager<RaceManager>(true);
            // HDRGame.Use1 chooses which of the two content managers this state loads from; the
            // leave paths that use a timer unload that manager and flip the flag.
            this.font = (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<SpriteFont>("Fonts/GuiFont");
            this.spriteBatch = new SpriteBatch(Application.GraphicsDevice);
            #region SynapseGaming
            this.environment = HDRGame.ContentRepository.Load<SceneEnvironment>("Environment/Environment");
            // The far plane comes from the environment's visible distance; the 70° field of view
            // matches the projection rebuilt in Update.
            this.camera = new TargetCamera3D(Application.GraphicsDevice.Viewport.AspectRatio, MathHelper.ToRadians(70f), 0.1f, this.environment.VisibleDistance)
            {
                SceneEnvironment = this.environment
            };
            // Added here; every leave path removes it, so it is not stacked when the state is
            // entered again.
            SunBurn.PostProcessManager.AddPostProcessor(HDRGame.HDR);
            ICameraManager cameraManager = SunBurn.GetManager<ICameraManager>(true);
            cameraManager.Submit(this.camera);
            scene = SceneFactory.CupSelectInstance();
            SunBurn.Submit(scene);
            this.skybox = HDRGame.ContentRepository.Load<Model>("Models/skybox/skybox");
            // XNA multiplies row vectors, so the translation is applied first and the two
            // rotations after it.
            this.skyboxWorld = Matrix.CreateTranslation(new Vector3(0f, 0f, -5f)) * Matrix.CreateRotationX(-1.570796f) * Matrix.CreateRotationY(-2.670354f);
            #endregion
            // These are the values Update computes for cup 0 (0 * -2 = 0), so the camera starts at
            // rest on the first cup.
            camera.TargetPosition = new Vector3(0, 0, 0);
            camera.Position = new Vector3(0, 0, -3);
            targetposition = new Vector3(0, 0, -3);
            targetlook = new Vector3(0, 0, 0);
            this.input = Application.Input;

            //Creates the "B" button and the "BACK" text.
            BButton = new Image("Images/ButtonB");//Get 'B' button's image.
            BButton.Scale = new Vector2(.6f, .6f);
            BButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            BButton.X = 105;
            BButton.Y = 580;
            BLabel = new Label("Fonts/RaceText", "BACK");
            BLabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            // Places the label 7 px to the right of the button's width and 14 px lower, so it sits
            // beside the button.
            BLabel.X = 7 + BButton.X + BButton.Width;
            BLabel.Y = 14 + BButton.Y;
            BLabel.TextColor = Color.Red;
            screen = new GTAttack.GUI.Screen(true, false, null)
            {
                X = 0,
                Y = 0
            };
            screen.Add(BButton);
            screen.Add(BLabel);
            
            //Create cup continue options!
            continuemenu = new ContinueCupMenu();
            continuemenu.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            this.gui.AddScreen(continuemenu);
            // The continue and start buttons both go to OnSelectCup; only restart differs.
            continuemenu.continuebutton.Clicked += new EventHandler(this.OnSelectCup);
            continuemenu.restartbutton.Clicked += new EventHandler(this.OnCupRestart);
            selectcupmenu = new SelectCupMenu();
            selectcupmenu.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            this.gui.AddScreen(selectcupmenu);
            selectcupmenu.startbutton.Clicked += new EventHandler(this.OnSelectCup);
            
            //If the cup is in progress, continue it.
            if (manager.IsCupInProgress((Cups)Cup))
            {
                //Focus properly.
                continuemenu.SetFocus();
                selectcupmenu.IsVisible = false;
            }
            else
            {
                //Focus properly.
                selectcupmenu.SetFocus();
                continuemenu.IsVisible = false;
            }
            
            
            SunBurn.GetManager<IGuiManager>(true).AddScreen(screen);
            // Resumes physics so the scene is simulated while this screen is shown.
            SunBurn.GetManager<BEPUPhysicsManager>(true).SuspendPhysics = false;
            base.Load();
        }

        /// <summary>
        /// Matches OnSelectCup except that ContinueCup is set to Cups.Count. Unhooking the three
        /// click handlers first means another click during the fade cannot queue a second
        /// transition.
        /// </summary>
        private void OnCupRestart(object sender, EventArgs e)
        {
            continuemenu.continuebutton.Clicked -= new EventHandler(this.OnSelectCup);
            continuemenu.restartbutton.Clicked -= new EventHandler(this.OnCupRestart);
            selectcupmenu.startbutton.Clicked -= new EventHandler(this.OnSelectCup);
            // Also stops B from queuing a second teardown during the fade.
            choosing = false;
            // The cup is taken now, so a D-pad press during the fade cannot change it.
            Cups cup = (Cups)Cup;
            //Reset the cup to continue to a value that matches no cup, so the restarted cup starts fresh.
            manager.ContinueCup = Cups.Count;
            GTAttack.Core.Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= new EventHandler<IdentifiedPlayerEventArgs>(this.PlayerLogOff);
            // The fade and the timer both last one second, so the teardown runs once the screen is
            // black.
            GTAttack.Core.Application.FadeOut(Color.Black, 1f);
            GTAttack.Core.Timer.Create(1f, false, delegate(GTAttack.Core.Timer tick)
            {
                
                // Teardown order: clear the scene, remove HDR, record the chosen cup, release the
                // menus and sprite batch, and unload the content manager used here. Flipping Use1
                // before the car-select state is built switches which content manager is in use.
                SunBurn.Clear();
                SunBurn.PostProcessManager.RemovePostProcessor(HDRGame.HDR);
                manager.CurrentCup = cup;
                ClearMemory();
                spriteBatch.Dispose();
                spriteBatch = null;
                (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                HDRGame.Use1 = !HDRGame.Use1;
                Application.LoadGameState(new CarSelectGameState());
            });
        }

        /// <summary>
        /// Unhooks the click handlers and logoff, fixes the chosen cup, fades out, and switches to
        /// car selection after one second.
        /// </summary>
        private void OnSelectCup(object sender, EventArgs e)
        {
            continuemenu.continuebutton.Clicked -= new EventHandler(this.OnSelectCup);
            continuemenu.restartbutton.Clicked -= new EventHandler(this.OnCupRestart);
            selectcupmenu.startbutton.Clicked -= new EventHandler(this.OnSelectCup);
            choosing = false;
            // Captured before the fade, so a D-pad press during the fade cannot change which cup
            // is recorded.
            Cups cup = (Cups)Cup;

            GTAttack.Core.Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= new EventHandler<IdentifiedPlayerEventArgs>(this.PlayerLogOff);
            GTAttack.Core.Application.FadeOut(Color.Black, 1f);
            GTAttack.Core.Timer.Create(1f, false, delegate(GTAttack.Core.Timer tick)
            {
                SunBurn.Clear();
                SunBurn.PostProcessManager.RemovePostProcessor(HDRGame.HDR);
                manager.CurrentCup = cup;
                ClearMemory();
                spriteBatch.Dispose();
                spriteBatch = null;
                (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                HDRGame.Use1 = !HDRGame.Use1;
                Application.LoadGameState(new CarSelectGameState());
            });
        }
       
        public override void Update(GameTime gameTime)
        {
            // The free camera only runs when no editor is attached; its result goes into view.
            if (!GTAttack.Core.Application.SunBurn.Editor.EditorAttached)
            {
                view = ProcessCameraInput(gameTime);
            }
            // Input is read only for player one; with no identified player one, nothing moves and
            // the camera does not ease.
            if (playersignedin)
            {
                if (GTAttack.Sessions.SessionManager.GetIdentifiedPlayer(GTAttack.Logic.LogicalPlayerIndex.One) != null)
                {
                    PlayerInput PInput = GTAttack.Sessions.SessionManager.GetIdentifiedPlayer(GTAttack.Logic.LogicalPlayerIndex.One).Input;
                    if (PInput.Buttons.DpadRight.IsReleased)
                    {
                        //Moves one to the right.
                        Cup = ++Cup % (farthestcup + 1);

                        //Is that cup in progress? If so, show that the cup can be continued or restarted.
                        if (manager.IsCupInProgress((Cups)Cup))
                        {
                            continuemenu.SetFocus();
                            selectcupmenu.IsVisible = false;
                            continuemenu.IsVisible = true;
                        }
                        else
                        {
                            selectcupmenu.SetFocus();
                            continuemenu.IsVisible = false;
                            selectcupmenu.IsVisible = true;
                        }
                        // Cups are laid out 2 units apart along -X. For example, Cup 3 gives a
                        // position of (-6, 0, -3) looking at (-6, 0, 0).
                        targetposition = new Vector3(Cup * -2, 0, -3);
                        targetlook = new Vector3(Cup * -2, 0, 0);
                    }
                    else if (PInput.Buttons.DpadLeft.IsReleased)
                    {
                        //Moves one to the left.
                        if (--Cup < 0)
                        {
                            Cup = farthestcup;
                        }
                        //Is that cup in progress? If so, show that the cup can be continued or restarted.
                        if (manager.IsCupInProgress((Cups)Cup))
                        {
                            continuemenu.SetFocus();
                            selectcupmenu.IsVisible = false;
                            continuemenu.IsVisible = true;
                        }
                        else
                        {
                            selectcupmenu.SetFocus();
                            continuemenu.IsVisible = false;
                            selectcupmenu.IsVisible = true;
                        }
                        targetposition = new Vector3(Cup * -2, 0, -3);
                        targetlook = new Vector3(Cup * -2, 0, 0);
                    }
                    else if (PInput.Buttons.B.IsReleased && choosing)
                    {
                        choosing = false;
                        // The cup menus' clicks are unhooked too, so START cannot queue another.
                        continuemenu.continuebutton.Clicked -= new EventHandler(this.OnSelectCup);
                        continuemenu.restartbutton.Clicked -= new EventHandler(this.OnCupRestart);
                        selectcupmenu.startbutton.Clicked -= new EventHandler(this.OnSelectCup);
                        //Return to the main menu.
                        GTAttack.Core.Application.SunBurn.GetManager<GTAttack.Sessions.ISessionManager>(true).PlayerLogoff -= new EventHandler<IdentifiedPlayerEventArgs>(this.PlayerLogOff);
                        // The session is closed at once, before the fade, while the scene teardown
                        // waits for the timer.
                        SunBurn.GetManager<GTAttack.Sessions.ISessionManager>(true).CloseSession();
                        GTAttack.Core.Application.FadeOut(Color.Black, 1f);
                        GTAttack.Core.Timer.Create(1, false, delegate(GTAttack.Core.Timer tick)
                        {
                            // This path also clears every GUI screen before the scene teardown.
                            SunBurn.GetManager<IGuiManager>(true).Clear();
                            SunBurn.Clear();
                            SunBurn.PostProcessManager.RemovePostProcessor(HDRGame.HDR);
                            ClearMemory();
                            spriteBatch.Dispose();
                            spriteBatch = null;
                            (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                            HDRGame.Use1 = !HDRGame.Use1;
                            Application.LoadGameState(new MainMenuGameState(GTAttack.Core.Application.Instance, true));
                        });
                    }
                    // Each Update moves the camera 3% of the remaining distance. For example, with
                    // 6 units left the first step is 0.18, so the motion slows as it arrives.
                    this.camera.TargetPosition = Vector3.Lerp(camera.TargetPosition, targetlook, 0.03f);
                    this.camera.Position = Vector3.Lerp(camera.Position, targetposition, 0.03f);
                    // Rebuilt each update with the same parameters as the camera, so it follows
                    // viewport aspect changes.
                    this.projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(70f), Application.GraphicsDevice.Viewport.AspectRatio, 0.1f, this.environment.VisibleDistance);
                }
            }
        }

        /// <summary>
        /// Acts when player one is no longer identified or is the player who logged off. It tears
        /// down immediately, with no fade or timer, and also unloads the object and light managers
        /// before the main menu loads.
        /// </summary>
        private void PlayerLogOff(object sender, IdentifiedPlayerEventArgs e)
        {
            if (GTAttack.Sessions.SessionManager.GetIdentifiedPlayer(GTAttack.Logic.LogicalPlayerIndex.One) == null||
                (e.IdentifiedPlayer.LogicalPlayerIndex == GTAttack.Logic.LogicalPlayerIndex.One))
            {
                GTAttack.Core.Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= new EventHandler<IdentifiedPlayerEventArgs>(this.PlayerLogOff);
                // Stops Update before the menus are released below.
                playersignedin = false;
                SunBurn.GetManager<IGuiManager>(true).Clear();
                SunBurn.ObjectManager.Unload();
                SunBurn.LightManager.Unload();
                SunBurn.Clear();
                SunBurn.PostProcessManager.RemovePostProcessor(HDRGame.HDR);
                ClearMemory();
                spriteBatch.Dispose();
                spriteBatch = null;
                SunBurn.GetManager<ISessionManager>(true).CloseSession();
                Application.LoadGameState(new MainMenuGameState(GTAttack.Core.Application.Instance, false));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn until the splash screen has finished.
            if (SplashScreenGameComponent.DisplayComplete)
            {
                // The sky goes first because it clears the frame; the scene and the text are drawn
                // over it.
                RenderSky(this.camera.SceneState);
                SunBurn.RenderManager.Render();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

                spriteBatch.DrawString(font, CupNames[Cup], new Vector2(500, 580), Color.Green);

                spriteBatch.End();
            }
        }

        /// <summary>
        /// With no skybox, the whole target is cleared to black. Otherwise only depth and stencil
        /// are cleared, and the skybox is drawn with depth testing off so it becomes the
        /// background. The default depth state is restored afterwards for later rendering.
        /// </summary>
        protected void RenderSky(ISceneState scenestate)
        {
            if (this.skybox == null)
            {
                Application.GraphicsDevice.Clear(ClearOptions.Stencil | ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1f, 0);
            }
            else
            {
                Application.GraphicsDevice.Clear(ClearOptions.Stencil | ClearOptions.DepthBuffer, Color.Black, 1f, 0);
                Application.GraphicsDevice.BlendState = BlendState.Opaque;
                Application.GraphicsDevice.DepthStencilState = DepthStencilState.None;
                Application.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                Application.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicClamp;
                // Samplers 1 to 7 are set to point clamp; only sampler 0 uses anisotropic clamp.
                for (int i = 1; i < 8; i++)
                {
                    Application.GraphicsDevice.SamplerStates[i] = SamplerState.PointClamp;
                }
                Matrix view = camera.ViewMatrix;
                // Zeroing the translation keeps the skybox centered on the camera, so only the
                // camera's rotation affects it.
                view.Translation = Vector3.Zero;
                foreach (ModelMesh mesh in this.skybox.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        // Only BasicEffect materials are configured; other effects draw with
                        // whatever state they already had.
                        if (effect is BasicEffect)
                        {
                            BasicEffect basicEffect = effect as BasicEffect;
                            basicEffect.LightingEnabled = false;
                            basicEffect.DiffuseColor = new Vector3(1f, 1f, 1f);
                            basicEffect.View = view;
                            basicEffect.World = this.skyboxWorld;
                            basicEffect.Projection = camera.ProjectionMatrix;
                        }
                    }
                    mesh.Draw();
                }
                Application.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            }
        }

        /// <summary>
        /// Rotation speed is 3 × elapsed seconds and movement is elapsed × moveScale. A fully
        /// pressed right trigger halves both (1 − 1 × 0.5), and without a gamepad, holding the
        /// right mouse button quarters the movement.
        /// </summary>
        public Matrix ProcessCameraInput(GameTime gameTime)
        {
            Viewport viewport;
            int centerX;
            int centerY;
            if (Application.IsActive)
            {
                GamePadState gamePad = GamePad.GetState(PlayerIndex.One);
                KeyboardState keyboard = Keyboard.GetState();
                MouseState mouse = Mouse.GetState();
                float elapsedGameTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                float amount = 3 * elapsedGameTime;
                float moveAmount = elapsedGameTime * moveScale;
                if (gamePad.IsConnected)
                {
                    amount *= 1f - (gamePad.Triggers.Right * 0.5f);
                    moveAmount *= 1f - (gamePad.Triggers.Right * 0.5f);
                }
                else if (mouse.RightButton == ButtonState.Pressed)
                {
                    moveAmount *= 0.25f;
                }
                if (gamePad.IsConnected)
                {
                    // Right-stick deflection is subtracted, so pushing right lowers the yaw.
                    this.viewRotation -= new Vector3(gamePad.ThumbSticks.Right.X * amount, gamePad.ThumbSticks.Right.Y * amount, 0f);
                }
                else
                {
                    viewport = Application.GraphicsDevice.Viewport;
                    centerX = viewport.Width / 2;
                    centerY = Application.GraphicsDevice.Viewport.Height / 2;
                    if (!this.firstMouseSample)
                    {
                        // The pixel offset from center is turned into degrees and then radians.
                        // For example, 10 px left at 1/60 s gives 10 × 0.05 × 1.5 = 0.75°.
                        this.viewRotation.X += MathHelper.ToRadians((centerX - mouse.X) * amount * 1.5f);
                        this.viewRotation.Y -= MathHelper.ToRadians((centerY - mouse.Y) * amount * 1.5f);
                    }
                    else
                    {
                        this.firstMouseSample = false;
                    }
                    // Re-centering each frame makes the next frame's offset a pure delta.
                    Mouse.SetPosition(centerX, centerY);
                }
                // Pitch is clamped to ±(π/2 − 0.01), so the view direction never becomes parallel
                // to Vector3.Up in CreateLookAt.
                if (this.viewRotation.Y > MathHelper.PiOver2 - 0.01f)
                {
                    this.viewRotation.Y = MathHelper.PiOver2 - 0.01f;
                }
                else if (this.viewRotation.Y < -(MathHelper.PiOver2 - 0.01f))
                {
                    this.viewRotation.Y = -(MathHelper.PiOver2 - 0.01f);
                }
                Quaternion rotation = Quaternion.CreateFromYawPitchRoll(this.viewRotation.X, this.viewRotation.Y, this.viewRotation.Z);
                if (gamePad.IsConnected)
                {
                    // The stick is rotated into view space; X is negated so that pushing right
                    // moves toward -X, matching the D key below.
                    this.viewPosition += Vector3.Transform(new Vector3(moveAmount, 0f, moveAmount) * new Vector3(-gamePad.ThumbSticks.Left.X, 0f, gamePad.ThumbSticks.Left.Y), rotation);
                }
                else
                {
                    // W/Up adds +Z and A/Left adds +X; pressing opposite keys together cancels
                    // them out.
                    Vector3 moveDirection = Vector3.Zero;
                    if (keyboard.IsKeyDown(Keys.W) || keyboard.IsKeyDown(Keys.Up))
                    {
                        moveDirection.Z++;
                    }
                    if (keyboard.IsKeyDown(Keys.S) || keyboard.IsKeyDown(Keys.Down))
                    {
                        moveDirection.Z--;
                    }
                    if (keyboard.IsKeyDown(Keys.A) || keyboard.IsKeyDown(Keys.Left))
                    {
                        moveDirection.X++;
                    }
                    if (keyboard.IsKeyDown(Keys.D) || keyboard.IsKeyDown(Keys.Right))
                    {
                        moveDirection.X--;
                    }
                    this.viewPosition += Vector3.Transform(new Vector3(moveAmount, 0f, moveAmount) * moveDirection, rotation);
                }
            }
            // The mouse is hidden only while the window is active and no gamepad is connected,
            // which is when the cursor is being re-centered.
            bool hideMouse = Application.IsActive && !GamePad.GetState(PlayerIndex.One).IsConnected;
            Application.IsMouseVisible = !hideMouse;
            return this.GetViewMatrix();
        }

        /// <summary>
        /// The target is the position plus Vector3.Backward (0, 0, 1) rotated by yaw, pitch and
        /// roll, so with zero rotation the camera looks toward +Z, the direction W moves.
        /// </summary>
        private Matrix GetViewMatrix()
        {
            Matrix rotation = Matrix.CreateFromYawPitchRoll(this.viewRotation.X, this.viewRotation.Y, this.viewRotation.Z);
            Vector3 target = this.viewPosition + Vector3.Transform(Vector3.Backward, rotation);
            return Matrix.CreateLookAt(this.viewPosition, target, Vector3.Up);
        }

        /// <summary>
        /// Forwards to PauseSession.
        /// </summary>
        public void ShowPauseMenu()
        {
            PauseSession();
        }

        public void PauseSession()
        {}

        public void ResumeSession()
        {}

    }
}

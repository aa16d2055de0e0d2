/*
 * Runs the title screen and main menu of the racing game as a game state. Initialize subscribes to
 * session events and adds a hidden press-start layer. Once loading completes, the state either
 * opens the menu at once or fades in the title, waits for player identification and then a shared
 * save device, loads the save and calls ShowMenu. Menu buttons change which screen of the
 * MainMenuLayer is visible and focused, and Update uses B to back out, A to page the instructions
 * and a second pad's Start to pick player two. When a session is created or joined, the state
 * fades out, tears down its resources, switches HDRGame's content manager and loads the next state
 * chosen by HDRGame.gameType; if player one signs out, it reloads a fresh title instead.
 */
using System;
using GTAttack;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Input;
using GTAttack.Logic;
using GTAttack.Sessions;
using GTAttack.Storage;

using HDRExample;
using Indiefreaks.AceOnSteroids.Layers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using SynapseGaming.LightingSystem.Core;
using HDRExample.Storage;
using HDRExample.Vehicle;
using HDRExample.UI.Menus;

namespace Indiefreaks.AceOnSteroids
{
    public class MainMenuGameState : GameState
    {
        /// <summary>
        /// When true, the end of loading skips the press-start title and opens the menu directly,
        /// and the identification and save-device handlers are removed.
        /// </summary>
        bool _skipStartScreen;
        private MainMenuLayer _mainMenuLayer;
        /// <summary>
        /// Created hidden in ShowMenu and added to the GUI manager; while it is visible, Update
        /// polls the other pads for Start.
        /// </summary>
        private PlayerTwoMenu playertwomenu;
        /// <summary>
        /// Holds the press-start title; Initialize creates it hidden with zero alpha, and it is
        /// faded in only when the title is not skipped.
        /// </summary>
        private PressStartLayer _pressStartLayer;

    /// <summary>
    /// Loaded in Load and drawn stretched over the full 1280x720 area every frame; ClearMemory
    /// drops the reference.
    /// </summary>
    private Texture2D background;
    /// <summary>
    /// Created in Initialize and disposed whenever the state is left, by sign-out or by a session
    /// starting.
    /// </summary>
    SpriteBatch spritebatch;
    /// <summary>
    /// Gates input in Update and the delayed timer callbacks; PlayerLogOff clears it, so callbacks
    /// firing after a sign-out do nothing.
    /// </summary>
    bool playersignedin;

    /// <summary>
    /// While true, Draw writes the current instruction page over the background;
    /// OnInstructionsClicked sets it and B in Update clears it.
    /// </summary>
    bool showinstructions;
    /// <summary>
    /// Index of the instruction page on screen, kept in 0..11 by the modulo in Update.
    /// </summary>
    int inscnt;

    string[] instructions;
    SpriteFont instructionfont;

    /// <summary>
    /// Latches once a second pad presses Start, so only one session is requested for the two-player
    /// pick.
    /// </summary>
    bool player2selected = false;


        /// <summary>
        /// Registers a 1280x720 state and fills the twelve instruction pages. Passing
        /// skipStartScreen true marks player one as already signed in, so Update accepts input
        /// before any identification runs.
        /// </summary>
        public MainMenuGameState(Application application, bool skipStartScreen)
            : base("Main Menu", application, 1280, 720, DetailPreference.Medium, DetailPreference.Medium)
        {
            _skipStartScreen = skipStartScreen;

            playersignedin = skipStartScreen;

            // The static split-screen flag is reset every time the menu is built, so an earlier
            // split-screen choice does not carry over.
            HDRGame.useSplitScreen = false;

            // The page count sets the cycle length in Update: with 12 pages, pressing A on page 11
            // gives (11 + 1) % 12 = 0.
            instructions=new string[12];
            instructions[0] = "BATTLE RACE: FIRST TO CROSS THE FINISH LINE WINS THE EVENT\nUSE POWER UPS TO HELP WIN THE RACE";
        instructions[1]="ELIMINATION RACE: THE CAMERA FOLLOWS THE FIRST PLACE CAR\n" +
                            "WHEN A CAR IS OFF SCREEN IT IS ELIMINATED.  THE LAST CAR\n" +
                            "IN A ROUND EARNS A POINT.  THE FIRST PLAYER TO THE SET \n" +
                            "RACEPOINTS WINS.";
        instructions[2]="POKER RACE: RACE OVER CARDS TO GET THE BEST HAND.  BETTER\n" +
                            "HANDS ARE WORTH MORE POINTS.  THE FIRST PLAYER TO THE SET\n" +
                            "RACE POINTS WINS.  CARDS MUST BE COLLECTED IN TRACK ORDER.\n" +
                            "AT LEAST ONE CARD MUST BE COLLECTED BEFORE SCORING A HAND.";
        instructions[3]="CANNON: BLOW YOUR OPPONENT OFF THE TRACK.";
        instructions[4]="MINE: DROP AN EXPLOSIVE AND STATIONARY CHARGE BEHIND YOU.";
        instructions[5]="SHIELD: BE IMMUNE TO ONE HIT FROM AN ENEMY POWERUP.";
        instructions[6]="RESET LAP: SEND AN OPPONENT TO THE BEGINNING OF THE TRACK.";
        instructions[7]="PACE CAR: A SLOWER PACE CAR APPEARS IN FRONT OF FIRST PLACE.";
        instructions[8]="INVERT: ENEMY'S CAMERA IS UPSIDE DOWN.";
        instructions[9]="REVERSE: ENEMY'S CONTROLS ARE REVERSED.";
        instructions[10]="HORSEPOWER: GAIN A TEMPORARY BURST OF POWER.";
        instructions[11]="ABSORB: GAIN THE FIRST POWERUP YOU ARE HIT WITH.";

        }

        /// <summary>
        /// Acts only when player one leaves, or when no player one is identified any more; other
        /// players signing out are ignored. It tears down the scene, GUI and sprite batch, unhooks
        /// the session handlers so this instance gets no more events, and loads a new menu state
        /// that shows the title screen.
        /// </summary>
        private void PlayerLogOff(object sender, IdentifiedPlayerEventArgs e)
        {
            if (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) == null || e.IdentifiedPlayer.LogicalPlayerIndex == LogicalPlayerIndex.One)
            {
                // Cleared first so that pending timers in OnSessionCreated, OnSessionJoined and
                // OnSharedSaveDeviceSelected return without touching the disposed sprite batch or
                // loading another state.
                playersignedin = false;
                SunBurn.GetManager<IGuiManager>(true).Clear();
                SunBurn.ObjectManager.Unload();
                SunBurn.LightManager.Unload();
                SunBurn.Clear();

                // Before ShowMenu has run (the title, or the wait for the save device) there is no
                // menu to clear.
                if (_mainMenuLayer != null)
                    ClearMemory();
                spritebatch.Dispose();
                spritebatch = null;

                // Handlers are removed before the new state loads, because the new instance
                // subscribes its own in Initialize and this one must not react as well.
                ISessionManager sessionManager = Application.SunBurn.GetManager<ISessionManager>(true);
                sessionManager.SessionCreated -= OnSessionCreated;
                Application.SunBurn.GetManager<ISessionManager>(true).SessionJoined -= OnSessionJoined;
                Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= PlayerLogOff;

                Application.LoadGameState(new MainMenuGameState(GTAttack.Core.Application.Instance, false));

            }
        }

        /// <summary>
        /// Joining a session leads on only for Live games: the screen fades to black over one
        /// second and, after the same delay, the state tears down and loads the lobby. Both session
        /// handlers are dropped first, so a later created or joined event cannot start a second
        /// transition.
        /// </summary>
        private void OnSessionJoined(object sender, EventArgs e)
        {
			Application.SunBurn.GetManager<ISessionManager>(true).SessionJoined -= OnSessionJoined;
		
			SunBurn.GetManager<ISessionManager>(true).SessionCreated -= OnSessionCreated;
			Application.FadeOut(Color.Black, 1f );

            Timer.Create(1f, false, delegate(Timer tick)
            {
				// A sign-out during the fade has already torn this menu down.
				if (!playersignedin)
					return;
				// Sign-out handling ends here because this state is about to be replaced.
				Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= PlayerLogOff;
			
                SunBurn.GetManager<IGuiManager>(true).Clear();
                SunBurn.ObjectManager.Unload();
                SunBurn.LightManager.Unload();
                SunBurn.Clear();

                spritebatch.Dispose();
                spritebatch = null;

                if (HDRGame.gameType == GameType.Live)
                {
                    ClearMemory();

                    (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                    // The content manager in use was just unloaded; flipping Use1 makes the lobby
                    // load into the other one, so the two managers alternate from state to state.
                    HDRGame.Use1 = !HDRGame.Use1;

                    Application.LoadGameState(new HDRExample.Screens.LobbyGameState());
                }
        	});
        }

        /// <summary>
        /// Each subscription made here is removed later at its own step of the flow: when
        /// identification ends, when a session is created or joined, or on sign-out.
        /// </summary>
        public override void Initialize()
        {
            (Application as HDRGame).PlayMainThemeSong();

            ISessionManager sessionManager = Application.SunBurn.GetManager<ISessionManager>(true);
            sessionManager.PlayerIdentificationEnded += OnPlayerIdentificationEnded;
			sessionManager.SessionCreated += OnSessionCreated;
			Application.SunBurn.GetManager<ISessionManager>(true).SessionJoined += OnSessionJoined;
			sessionManager.PlayerLogoff += PlayerLogOff;

            // The title sequence starts from LoadingCompleted rather than here, because the layers
            // and content are in place only after loading.
            LoadingCompleted += OnGameStateLoadingCompleted;

            spritebatch = new SpriteBatch(Application.GraphicsDevice);

            // Starts invisible and fully transparent so the fade in OnGameStateLoadingCompleted
            // begins from nothing.
            _pressStartLayer = new PressStartLayer(this) { IsVisible = false, Alpha = 0 };
            // Content comes from whichever of the two content managers Use1 selects, the same one
            // that Load and ShowMenu use.
            _pressStartLayer.LoadContent(null, (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2));
            AddLayer(_pressStartLayer);
        }

        /// <summary>
        /// Fades the screen in, waits one second, then runs a quarter-second interpolation whose
        /// completion callback serves only as a further delay before the title or the menu appears.
        /// </summary>
        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            Application.FadeIn(Color.Black, 1f, 0.25f);

            Timer.Create(1f, false,
                         delegate
                             {
                                 Interpolator.Create(0, 1, 0.25f,
                                                     delegate(Interpolator step) { },
                                                     delegate(Interpolator onTitleScreenFadeInCompleted)
                                                         {
                                                             // A skipped title means a player is already signed
                                                             // in, so the menu opens at once and the
                                                             // identification and save-device handlers are
                                                             // unhooked.
                                                             if (_skipStartScreen)
                                                             {
                                                                 ShowMenu();
                                                                 _pressStartLayer.RemovePlayerLogin();

                                                                 SunBurn.GetManager<ISessionManager>(true).PlayerIdentificationEnded -= OnPlayerIdentificationEnded;
                                                                 Application.Storage.SharedDevice.DeviceSelected -= OnSharedSaveDeviceSelected;
                                                             }
                                                             else
                                                             {
                                                                 _pressStartLayer.IsVisible = true;
                                                                 // Alpha follows the interpolator from 0 to 1 over a
                                                                 // quarter second, and identification begins only
                                                                 // once the label is fully visible.
                                                                 Interpolator.Create(0, 1, 0.25f,
                                                                                     delegate(Interpolator step)
                                                                                         {
                                                                                             _pressStartLayer.Alpha = step.Value;
                                                                                         },
                                                                                     delegate(Interpolator onPressStartLabelFadeInCompleted)
                                                                                         {
                                                                                             Application.SunBurn.GetManager<ISessionManager>(true).BeginPlayerIdentification();
                                                                                         });
                                                             }                                                             
                                                         });
                             });

            // Unsubscribing stops the title sequence from running again if loading completes a
            // second time.
            LoadingCompleted -= OnGameStateLoadingCompleted;
        }
        
        /// <summary>
        /// Marks the player as signed in, unsubscribes itself and waits for the shared save device.
        /// If the device is already ready, it calls the handler directly instead of waiting for the
        /// event.
        /// </summary>
        private void OnPlayerIdentificationEnded(object sender, EventArgs e)
        {
            playersignedin = true;
            ISessionManager sessionManager = Application.SunBurn.GetManager<ISessionManager>(true);
            sessionManager.PlayerIdentificationEnded -= OnPlayerIdentificationEnded;

            // Subscribed before PrepareSharedDevice is called, so a selection reported during that
            // call is still handled.
            Application.Storage.SharedDevice.DeviceSelected += OnSharedSaveDeviceSelected;
            if (!Application.Storage.SharedDevice.IsReady)
            {
                Application.Storage.PrepareSharedDevice();
            }
            else
            {
                OnSharedSaveDeviceSelected(this, new EventArgs());
            }
        }
        
        /// <summary>
        /// Unsubscribes itself, loads the save through SaveManager, then waits one second before
        /// building the menu.
        /// </summary>
        private void OnSharedSaveDeviceSelected(object sender, EventArgs e)
        {
            Application.Storage.SharedDevice.DeviceSelected -= OnSharedSaveDeviceSelected;
                    
            SunBurn.GetManager<SaveManager>(true).LoadGame();

            Timer.Create(1f, false, delegate(Timer waitingForStartBlinkToEnd)
            {
                // A sign-out during the wait has already brought back a fresh title.
                if (playersignedin)
                    ShowMenu();
            });
        }
        

        /// <summary>
        /// Builds the menu layer, wires the root menu's buttons to this state's handlers and adds
        /// the hidden player-two screen. ClearMemory undoes this wiring and reads _mainMenuLayer,
        /// so it can run only after this method has run.
        /// </summary>
        public void ShowMenu()
        {
            _mainMenuLayer = new MainMenuLayer(this);
            _mainMenuLayer.LoadContent(null, (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2));

            AddLayer(_mainMenuLayer);

            _mainMenuLayer._rootMainMenu._playMenuItem.Clicked += OnQuickRaceClicked;
            _mainMenuLayer._rootMainMenu._xboxlive.Clicked += OnLiveClicked;
            _mainMenuLayer._rootMainMenu._controlsmenubutton.Clicked += OnControlsClicked;
            _mainMenuLayer._rootMainMenu._instructionsbutton.Clicked += OnInstructionsClicked;
            _mainMenuLayer._rootMainMenu._splitScreen.Clicked += OnSplitScreenClicked;
            // Created hidden here; ShowPlayerTwoSelect makes it visible.
            playertwomenu = new PlayerTwoMenu();
            playertwomenu.IsVisible = false;
            SunBurn.GetManager<IGuiManager>(true).AddScreen(playertwomenu);
        }

        /// <summary>
        /// After a one-second fade, chooses the next state from HDRGame.gameType: QuickRace and
        /// SplitScreen set the race type and go to track selection, Career goes to cup selection
        /// and Live goes to the lobby. Before the switch, the teardown unloads the scene and
        /// disposes the sprite batch.
        /// </summary>
        private void OnSessionCreated(object sender, EventArgs e)
        {

			Application.SunBurn.GetManager<ISessionManager>(true).SessionJoined -= OnSessionJoined;
		
			SunBurn.GetManager<ISessionManager>(true).SessionCreated -= OnSessionCreated;

			Application.FadeOut(Color.Black, 1f );

            Timer.Create(1f, false, delegate(Timer tick)
            {
				// A sign-out during the fade has already torn this menu down.
				if (!playersignedin)
					return;
				Application.SunBurn.GetManager<ISessionManager>(true).PlayerLogoff -= PlayerLogOff;
			
                SunBurn.GetManager<IGuiManager>(true).Clear();
                SunBurn.ObjectManager.Unload();
                SunBurn.LightManager.Unload();
                SunBurn.Clear();

                spritebatch.Dispose();
                spritebatch = null;

                // Each branch unloads the current content manager and flips Use1 so the next state
                // loads into the other manager, then switches state.
                if (HDRGame.gameType == GameType.QuickRace)
                {
                    ClearMemory();

                    SunBurn.GetManager<RaceManager>(true).setRaceType(GameType.QuickRace);

                    (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                    HDRGame.Use1 = !HDRGame.Use1;

                    Application.LoadGameState(new HDRExample.Screens.SelectTrackGameState(), null);
                }
                else if (HDRGame.gameType == GameType.SplitScreen)
                {
                    ClearMemory();

                    SunBurn.GetManager<RaceManager>(true).setRaceType(GameType.SplitScreen);

                    (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                    HDRGame.Use1 = !HDRGame.Use1;

                    Application.LoadGameState(new HDRExample.Screens.SelectTrackGameState(), null);
                }
                else if (HDRGame.gameType == GameType.Career)
                {
                    ClearMemory();

                    (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                    HDRGame.Use1 = !HDRGame.Use1;

                    Application.LoadGameState(new HDRExample.Screens.CupSelectGameState(), null);
                }
                else if (HDRGame.gameType == GameType.Live)
                {
                    ClearMemory();

                    (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                    HDRGame.Use1 = !HDRGame.Use1;

                    Application.LoadGameState(new HDRExample.Screens.LobbyGameState());
                }

        	});
        }
        
        /// <summary>
        /// Releases what ShowMenu and Initialize built, so the menu objects can be collected once
        /// the state is replaced. Click handlers are removed before the buttons are nulled, because
        /// the buttons cannot be reached afterwards. Render targets are disposed before their
        /// references are dropped. It leaves both layers null, so it can run only once per menu.
        /// </summary>
        private void ClearMemory()

        {
            _mainMenuLayer._rootMainMenu.RemoveHandlers();
            _mainMenuLayer._rootMainMenu._playMenuItem.Clicked -= OnQuickRaceClicked;
            _mainMenuLayer._rootMainMenu._xboxlive.Clicked -= OnLiveClicked;
            _mainMenuLayer._rootMainMenu._controlsmenubutton.Clicked -= OnControlsClicked;
            _mainMenuLayer._rootMainMenu._instructionsbutton.Clicked -= OnInstructionsClicked;
            _mainMenuLayer._rootMainMenu._splitScreen.Clicked -= OnSplitScreenClicked;
            _mainMenuLayer._rootMainMenu._controlsmenubutton = null;
            _mainMenuLayer._rootMainMenu._playMenuItem = null;
            _mainMenuLayer._rootMainMenu._xboxlive = null;
            _mainMenuLayer._rootMainMenu._careerMenuItem = null;
            _mainMenuLayer._rootMainMenu._exitMenuItem = null;
            _mainMenuLayer._rootMainMenu._instructionsbutton = null;
            _mainMenuLayer._rootMainMenu._splitScreen = null;
            _mainMenuLayer._rootMainMenu.RemoveAll();
            _mainMenuLayer._rootMainMenu = null;

            _mainMenuLayer._quickRaceMenu.RemoveAll();
            if (_mainMenuLayer._quickRaceMenu._renderTarget2D != null)
            {
                _mainMenuLayer._quickRaceMenu._renderTarget2D.Dispose();
                _mainMenuLayer._quickRaceMenu._renderTarget2D = null;
            }
            _mainMenuLayer._quickRaceMenu = null;

            _mainMenuLayer._livemenu.RemoveAll();
            if (_mainMenuLayer._livemenu._renderTarget2D != null)
            {
                _mainMenuLayer._livemenu._renderTarget2D.Dispose();
                _mainMenuLayer._livemenu._renderTarget2D = null;
            }
            _mainMenuLayer._livemenu = null;

            if (_mainMenuLayer.controlsscreen._renderTarget2D != null)
            {
                _mainMenuLayer.controlsscreen._renderTarget2D.Dispose();
                _mainMenuLayer.controlsscreen._renderTarget2D = null;
            }
            _mainMenuLayer.controlsscreen.RemoveAll();

            _mainMenuLayer._instructions.RemoveAll();
            _mainMenuLayer._instructions = null;

            // The focused screen is static, so it is cleared here; otherwise it would keep a
            // removed menu screen reachable and focused.
            Screen._focusedScreen = null;

            _mainMenuLayer.controlsscreen = null;
            background = null;

            instructionfont = null;

            _mainMenuLayer = null;

            _pressStartLayer._pressStartScreen.RemoveAll();
            _pressStartLayer._pressStartScreen = null;
            _pressStartLayer = null;
        }

        ~MainMenuGameState()
        {
            
        }

        /// <summary>
        /// Hides the root menu, prepares the live menu with InitializeStart and moves focus to it.
        /// </summary>
        private void OnLiveClicked(object sender, EventArgs e)
        {
            _mainMenuLayer._rootMainMenu.LoseFocus();
            _mainMenuLayer._rootMainMenu.IsVisible = false;
            _mainMenuLayer._livemenu.IsVisible = true;
            _mainMenuLayer._livemenu.InitializeStart();
            _mainMenuLayer._livemenu.SetFocus();
        }
        /// <summary>
        /// In trial mode the split-screen menu stays closed and focus returns to the root menu;
        /// otherwise the quick-race menu opens with isSplitScreen set.
        /// </summary>
        private void OnSplitScreenClicked(object sender, EventArgs e)
        {
            if (Guide.IsTrialMode)
            {
                _mainMenuLayer._rootMainMenu.SetFocus();
            }
            else
            {
                _mainMenuLayer._quickRaceMenu.isSplitScreen = true;
                _mainMenuLayer._rootMainMenu.LoseFocus();
                _mainMenuLayer._rootMainMenu.IsVisible = false;
                _mainMenuLayer._quickRaceMenu.IsVisible = true;
                _mainMenuLayer._quickRaceMenu.SetFocus();
            }
        }

        /// <summary>
        /// Opens the same quick-race menu as split screen but with isSplitScreen false, so one menu
        /// serves both modes.
        /// </summary>
        private void OnQuickRaceClicked(object sender, EventArgs e)
        {

                _mainMenuLayer._quickRaceMenu.isSplitScreen = false;
                _mainMenuLayer._rootMainMenu.LoseFocus();
                _mainMenuLayer._rootMainMenu.IsVisible = false;
                _mainMenuLayer._quickRaceMenu.IsVisible = true;
                _mainMenuLayer._quickRaceMenu.SetFocus();
            
        }

        /// <summary>
        /// Shows the controls screen without giving it focus; B in Update closes it and returns
        /// focus to the root menu.
        /// </summary>
        private void OnControlsClicked(object sender, EventArgs e)
        {
            _mainMenuLayer.controlsscreen.IsVisible = true;
            _mainMenuLayer._rootMainMenu.IsVisible = false;
            _mainMenuLayer._rootMainMenu.LoseFocus();
        }
        
        /// <summary>
        /// Resets to the first page and turns on drawing of the instruction text; A in Update then
        /// pages through it.
        /// </summary>
        public void OnInstructionsClicked(object sender, EventArgs e)
        {
            _mainMenuLayer._rootMainMenu.IsVisible = false;
            _mainMenuLayer._rootMainMenu.LoseFocus();
            _mainMenuLayer._instructions.IsVisible = true;

            inscnt = 0;
            showinstructions = true;

        }

        /// <summary>
        /// Swaps the quick-race menu for the player-two screen, which turns on the pad polling in
        /// Update.
        /// </summary>
        public void ShowPlayerTwoSelect()
        {
            _mainMenuLayer._quickRaceMenu.IsVisible = false;
            _mainMenuLayer._quickRaceMenu.LoseFocus();
            playertwomenu.IsVisible = true;
        }

        /// <summary>
        /// Reads input only from player one's pad, and only while signed in. For B, the
        /// instructions screen is checked on its own; then only the first visible screen among
        /// controls, quick race, live and player two is closed, in that order. A advances the
        /// instruction page.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null && playersignedin)
            {

                PlayerInput playerInput = SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input;

                // The _mainMenuLayer check covers the time before ShowMenu runs and after
                // ClearMemory, when no menu exists.
                if (playerInput.Buttons.B.IsReleased && _mainMenuLayer != null)
                {
                    if (_mainMenuLayer._instructions.IsVisible)
                    {
                        _mainMenuLayer._rootMainMenu.IsVisible = true;
                        _mainMenuLayer._rootMainMenu.SetFocus();
                        _mainMenuLayer._instructions.IsVisible = false;
                        showinstructions = false;

                    }
                    if (_mainMenuLayer.controlsscreen.IsVisible)
                    {
                        _mainMenuLayer.controlsscreen.IsVisible = false;
                        _mainMenuLayer._rootMainMenu.IsVisible = true;
                        _mainMenuLayer._rootMainMenu.SetFocus();
                    }
                    else if (_mainMenuLayer._quickRaceMenu.IsVisible)
                    {
                        _mainMenuLayer._quickRaceMenu.LoseFocus();
                        _mainMenuLayer._rootMainMenu.SetFocus();
                        _mainMenuLayer._quickRaceMenu.IsVisible = false;
                        _mainMenuLayer._rootMainMenu.IsVisible = true;

                    }
                    else if (_mainMenuLayer._livemenu.IsVisible)
                    {
                        _mainMenuLayer._livemenu.LoseFocus();
                        _mainMenuLayer._rootMainMenu.SetFocus();
                        _mainMenuLayer._livemenu.IsVisible = false;
                        _mainMenuLayer._rootMainMenu.IsVisible = true;

                    }
                    else if (playertwomenu.IsVisible)
                    {
                        playertwomenu.IsVisible = false;
                        _mainMenuLayer._rootMainMenu.IsVisible = true;
                        _mainMenuLayer._rootMainMenu.SetFocus();
                    }
                }
                else if (playerInput.Buttons.A.IsReleased && _mainMenuLayer != null)
                {
                    if (_mainMenuLayer._instructions.IsVisible)
                    {
                        // Wraps around: from page 11 of 12, (11 + 1) % 12 gives page 0.
                        inscnt = (inscnt + 1) % instructions.Length;
                    }
                }

                // Pads 0 to 3 are polled and player one's own pad is skipped; the first other
                // connected pad holding Start becomes player two. For example, with player one on
                // pad 0 and Start held on pads 2 and 3, pad 2 is picked.
                if (playertwomenu != null && playertwomenu.IsVisible && !player2selected)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        GamePadState currentp2GamePadState = GamePad.GetState((PlayerIndex)i);
                        if (currentp2GamePadState.IsConnected && (PlayerIndex)i != playerInput.PlayerIndex)
                        {
                            if (GamePad.GetState((PlayerIndex)i).IsButtonDown(Buttons.Start))
                            {
                                HDRGame.Player2 = (PlayerIndex)i;
                                // Setting this flag stops the loop on later frames and the break
                                // stops it on this one, so only one single-player session is
                                // created for the two-player pick.
                                player2selected = true;
                                // The quick-race menu's resources are released before the session
                                // is requested; OnSessionCreated is subscribed to the resulting
                                // SessionCreated event.
                                _mainMenuLayer._quickRaceMenu.ClearMemory();
                                Application.SunBurn.GetManager<ISessionManager>(true).CreateSinglePlayerSession();
                                break;
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Runs its own SpriteBatch pass after base.Draw and stretches the background to the
        /// 1280x720 size the state was registered with.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            spritebatch.Begin();
            spritebatch.Draw(background, new Rectangle(0, 0, 1280, 720), null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 1f);

            if (showinstructions)
            {
                // inscnt stays inside the array because of the modulo in Update, and it is 0 each
                // time the instructions open.
                spritebatch.DrawString(instructionfont, instructions[inscnt], new Vector2(220, 400), Color.White);
            }
            spritebatch.End();
            // SpriteBatch changes sampler states while it draws; resetting them after End keeps
            // later rendering from inheriting them.
            Application.GraphicsDevice.SamplerStates.Reset();
        }

        /// <summary>
        /// Loads the background and the instruction font from the content manager Use1 selects,
        /// both of which Draw needs; ClearMemory later drops these references.
        /// </summary>
        public override void Load()
        {
            background = (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<Texture2D>("Images/StartScreen");
            instructionfont = (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<SpriteFont>("Fonts/GuiFont");
            base.Load();
        }


    }
}

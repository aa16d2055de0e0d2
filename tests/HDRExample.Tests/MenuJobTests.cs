/*
 * Plays the title and menu jobs against one game shared by the whole "Game" collection. Each test
 * presses buttons on the virtual pads through GameHarness, then reads the results back on the game
 * thread with Get, Do and the reflection helpers. ByOrder runs the tests by their Order values, so
 * each test starts from whatever state the earlier ones left. That is why most tests begin with
 * ToMainMenu, and why tests that change trial mode, career progress, sign-in or the component list
 * put them back in finally blocks. The Order(9999) test exits the game. After it, every harness
 * call that checks the game is running throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using GTAttack.GUI;
using GTAttack.Logic;
using GTAttack.Sessions;
using GTAttack.Sessions.Live;
using HDRExample.DebugDrawing;
using HDRExample.Screens;
using HDRExample.Storage;
using HDRExample.Vehicle;
using Indiefreaks.AceOnSteroids;
using Indiefreaks.AceOnSteroids.UI.Menus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using PerformanceUtility.GameDebugTools;
using Primitives3D;
using Xunit;

namespace HDRExample.Tests
{
    /// <summary>
    /// The jobs of the title and the menus, played on the running game with a virtual pad.
    /// </summary>
    [Collection("Game")]
    [TestCaseOrderer("HDRExample.Tests.ByOrder", "HDRExample.Tests")]
    public partial class GameJobs
    {
        /// <summary>
        /// The one harness of the collection. xUnit passes the same instance to every test class in
        /// "Game", so the game, its pads and its saves carry over from test to test.
        /// </summary>
        private readonly GameHarness _game;

        public GameJobs(GameHarness game)
        {
            _game = game;
        }

        [Fact, Order(10)]
        public void J1_SplashThenTitleWithPressStart()
        {
            // Read straight after the harness started the game, so this only holds while this test
            // runs first and the splash has not ended yet.
            Assert.Equal("IntroductionGameState", _game.State);
            _game.WaitForState("MainMenuGameState");
            _game.WaitUntil(() => _game.VisibleTexts().Contains("PRESS START"), 10, "PRESS START");
        }

        [Fact, Order(20)]
        public void J2_StartIdentifiesPlayerOneAndShowsTheMenu()
        {
            _game.ToMainMenu();
            // A non-null identified player shows that the Start press inside ToMainMenu is what
            // identified player one.
            Assert.NotNull(_game.Get(() => SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One)));
            // Keeps only all-caps texts that are not "NOT IN DEMO". This drops any mixed-case
            // labels and the two trial labels, leaving the root buttons in the order the screens
            // list their controls.
            Assert.Equal(new[] { "QUICK RACE", "SPLITSCREEN", "CAREER", "ONLINE", "CONTROLS", "FULL GAME", "HOW TO PLAY", "EXIT" },
                _game.VisibleTexts().FindAll(t => t == t.ToUpperInvariant() && t != "NOT IN DEMO"));
        }

        [Fact, Order(100)]
        public void J3_DpadMovesTheFocusRoundTheMenuAndBBacksOutOfASubmenu()
        {
            _game.ToMainMenu();
            // The order the focus walks through on DpadDown, ending back at the first entry.
            string[] order = { "QUICK RACE", "SPLITSCREEN", "CAREER", "ONLINE", "CONTROLS", "FULL GAME", "HOW TO PLAY", "EXIT" };
            // Starts from wherever the focus happens to be, since an earlier test may have left it
            // on any root button.
            int start = Array.IndexOf(order, _game.FocusedText);
            Assert.True(start >= 0, "focus on a root button");
            // Eight presses go all the way round. With start 0, the presses at i = 1..7 give
            // SPLITSCREEN..EXIT, and i = 8 gives order[8 % 8], QUICK RACE, which proves the wrap
            // from the bottom to the top.
            for (int i = 1; i <= order.Length; i++)
            {
                _game.Press(GameHarness.DpadDown);
                Assert.Equal(order[(start + i) % order.Length], _game.FocusedText);
            }
            _game.Press(GameHarness.DpadUp);
            // Adding order.Length before the modulo keeps the index non-negative. With start 0
            // this gives (0 + 8 - 1) % 8 = 7, so DpadUp from QUICK RACE must wrap to EXIT.
            Assert.Equal(order[(start + order.Length - 1) % order.Length], _game.FocusedText);

            _game.Choose("QUICK RACE");
            _game.WaitForText("BATTLE");
            Assert.DoesNotContain("QUICK RACE", _game.VisibleTexts());
            // The quick race submenu replaces the root buttons and puts the focus on its first
            // style.
            Assert.Equal("BATTLE", _game.FocusedText);
            _game.Press(GameHarness.B);
            _game.WaitForText("QUICK RACE");
            Assert.DoesNotContain("BATTLE", _game.VisibleTexts());
            // Backing out must restore the focus to the button that opened the submenu, not reset
            // it to the top.
            Assert.Equal("QUICK RACE", _game.FocusedText);
        }

        [Fact, Order(110)]
        public void J14_ControlsShowsTheControlsPageAndBReturns()
        {
            _game.ToMainMenu();
            _game.Choose("CONTROLS");
            // WaitUntil evaluates the lambda on the game thread through Get, so the screen's
            // visibility is read between frames.
            _game.WaitUntil(() => _game.MenuLayer().controlsscreen.IsVisible, 5, "the controls page");
            Assert.Equal(new[] { "BACK" }, _game.VisibleTexts());
            // Field walks up the base types, so it can read _texturePath even where Image inherits
            // that field. The whole read runs inside Get because the control list belongs to the
            // game thread.
            Assert.Contains("Images/Controls", _game.Get(() => GameHarness.Field<List<Control>>(_game.MenuLayer().controlsscreen, "_controls")
                .OfType<Image>().Select(i => GameHarness.Field<string>(i, "_texturePath")).ToList()));

            _game.Press(GameHarness.B);
            _game.WaitForText("QUICK RACE");
            Assert.False(_game.Get(() => _game.MenuLayer().controlsscreen.IsVisible));
            Assert.Equal("CONTROLS", _game.FocusedText);
        }

        [Fact, Order(120)]
        public void J15_HowToPlayTurnsTwelvePagesWithAAndBReturns()
        {
            _game.ToMainMenu();
            _game.Choose("HOW TO PLAY");
            _game.WaitUntil(() => _game.StateField<bool>("showinstructions"), 5, "the instructions");
            Assert.Equal(new[] { "BACK", "NEXT" }, _game.VisibleTexts());
            // inscnt indexes the instructions array, so this checks that the page shown first
            // begins with the race rules.
            Assert.StartsWith("BATTLE RACE", _game.Get(() => _game.StateField<string[]>("instructions")[_game.StateField<int>("inscnt")]));
            // Twelve presses of A cycle the pages. Presses 1..11 expect inscnt 1..11, and press 12
            // expects 12 % 12 = 0, showing that the last page wraps to the first.
            for (int page = 1; page <= 12; page++)
            {
                _game.Press(GameHarness.A);
                Assert.Equal(page % 12, _game.StateField<int>("inscnt"));
            }

            _game.Press(GameHarness.B);
            _game.WaitForText("QUICK RACE");
            // Leaving with B must also clear the instructions flag, not just hide the page.
            Assert.False(_game.StateField<bool>("showinstructions"));
            Assert.Equal("HOW TO PLAY", _game.FocusedText);
        }

        [Fact, Order(130)]
        public void J16_TrialOffersAPurchaseThatNeverCompletesAndClosesCareerSplitScreenAndOnline()
        {
            _game.ToMainMenu();
            // The shared game runs as a trial by default, and the locked choices below depend on
            // that.
            Assert.True(Guide.IsTrialMode);
            // Two root buttons carry a "NOT IN DEMO" label in trial mode.
            Assert.Equal(2, _game.VisibleTexts().Count(t => t == "NOT IN DEMO"));

            // FULL GAME: PURCHASE leaves the game a trial; MAIN MENU and B both return.
            _game.Choose("FULL GAME");
            // _focusedScreen is a static field, so the type of the purchase screen can be read
            // without any reference to it.
            _game.WaitUntil(() => Screen._focusedScreen is XboxTrialMenu, 5, "the purchase menu");
            Assert.Equal("PURCHASE", _game.FocusedText);
            Assert.Equal(new[] { "PURCHASE", "MAIN MENU" }, _game.VisibleTexts());
            // Pressing A on PURCHASE, then 30 frames later, must leave trial mode on and the
            // purchase menu unchanged.
            _game.Press(GameHarness.A);
            _game.Frames(30);
            Assert.True(Guide.IsTrialMode);
            Assert.Equal(new[] { "PURCHASE", "MAIN MENU" }, _game.VisibleTexts());
            _game.Choose("MAIN MENU");
            _game.WaitForText("QUICK RACE");
            // Returning through MAIN MENU puts the focus back on FULL GAME.
            Assert.Equal("FULL GAME", _game.FocusedText);
            _game.Choose("FULL GAME");
            _game.WaitUntil(() => Screen._focusedScreen is XboxTrialMenu, 5, "the purchase menu");
            // The second visit checks that B leaves the purchase menu just as MAIN MENU does.
            _game.Press(GameHarness.B);
            _game.WaitForText("QUICK RACE");
            Assert.Contains("FULL GAME", _game.VisibleTexts());

            // CAREER does nothing; SPLITSCREEN keeps the focus on the root.
            foreach (string locked in new[] { "CAREER", "SPLITSCREEN" })
            {
                _game.Choose(locked);
                // Forty-five frames give a locked choice time to act before the asserts check that
                // nothing happened: same state, no session, no submenu, same focus.
                _game.Frames(45);
                Assert.Equal("MainMenuGameState", _game.State);
                Assert.Null(_game.Get(() => SessionManager.CurrentSession));
                Assert.Contains("QUICK RACE", _game.VisibleTexts());
                Assert.DoesNotContain("BATTLE", _game.VisibleTexts());
                Assert.Equal(locked, _game.FocusedText);
            }

            // ONLINE: HOST and JOIN both answer that online play is not in the demo.
            foreach (string choice in new[] { "HOST", "JOIN" })
            {
                // Each pass reopens ONLINE, because B from the refusal message lands on the root
                // menu, not on the online submenu.
                _game.Choose("ONLINE");
                _game.WaitForText("HOST");
                _game.Choose(choice);
                _game.WaitForText("ONLINE NOT ALLOWED IN DEMO");
                Assert.DoesNotContain("HOST", _game.VisibleTexts());
                Assert.Null(_game.Get(() => SessionManager.CurrentSession));
                _game.Press(GameHarness.B);
                _game.WaitForText("QUICK RACE");
            }
        }

        [Fact, Order(140)]
        public void J17_SaveThenLoadGivesTheCareerBack()
        {
            _game.ToMainMenu();
            RaceManager races = _game.Races();
            // The save manager is fetched on the game thread. Its SaveGame and LoadGame are also
            // only called there, through Do.
            SaveManager saves = _game.Get(() => GTAttack.Core.Application.SunBurn.GetManager<SaveManager>(true));
            try
            {
                _game.Do(() =>
                {
                    // Setting the four career values and saving happen in one Do, so no frame can
                    // run between the change and the save.
                    races.FarthestCup = Cups.PokerCup;
                    races.ContinueCup = Cups.EliminationCup;
                    races.ContinueTrack = 3;
                    // CopyTo overwrites the first four entries of SavedPoints. The values differ
                    // from each other, so a shuffled load would fail the assert below.
                    new[] { 16, 6, 2, 22 }.CopyTo(races.SavedPoints, 0);
                    saves.SaveGame();
                });
                // The harness pointed XDG_DATA_HOME at DataFolder, so any file found under it was
                // written by this run's save.
                Assert.NotEmpty(Directory.GetFiles(_game.DataFolder, "*", SearchOption.AllDirectories));

                // ForgetCareer is called with deleteSave false before LoadGame. Each assert that
                // follows then checks one of the values set above has come back.
                _game.ForgetCareer(deleteSave: false);
                _game.Do(saves.LoadGame);
                Assert.Equal(Cups.PokerCup, races.FarthestCup);
                Assert.Equal(Cups.EliminationCup, races.ContinueCup);
                Assert.Equal(3, races.ContinueTrack);
                Assert.Equal(new[] { 16, 6, 2, 22 }, races.SavedPoints);
            }
            finally
            {
                // Runs even when an assert fails, so later tests in the shared game do not start
                // with this career.
                _game.ForgetCareer();
            }
        }

        [Fact, Order(150)]
        public void J19_DebugManagerAndCubePrimitiveDrawForTheirCaller()
        {
            _game.ToMainMenu();
            DebugToolsCaller caller = null;
            // The components are built and added on the game thread, which owns the game's
            // component list. Do waits, so caller is set before WaitUntil reads it.
            _game.Do(() =>
            {
                var debug = new DebugManager(_game.Game, "Fonts/GuiFont");
                caller = new DebugToolsCaller(_game.Game, debug);
                _game.Game.Components.Add(debug);
                _game.Game.Components.Add(caller);
            });
            try
            {
                // Waiting for more than three drawn frames makes sure the pixels read back come
                // from a frame where everything was already drawn.
                _game.WaitUntil(() => caller.DrawnFrames > 3, 5, "frames drawn by the debug tools");
                Color cube = _game.Get(() => caller.CubePixel);
                // Accepts any shade in which red clearly dominates: more than 40 and more than
                // twice green and blue. A shaded cube face need not read back as exact Color.Red.
                Assert.True(cube.R > 40 && cube.R > 2 * cube.G && cube.R > 2 * cube.B, "red cube at the centre: " + cube);
                // The lime square is drawn untinted from a white texture, so its pixel is expected
                // to be exactly Color.Lime.
                Assert.Equal(Color.Lime, _game.Get(() => caller.RectanglePixel));
            }
            finally
            {
                // The caller, the debug manager and the DebugManager service are all removed, so
                // later tests draw the game without them.
                _game.Do(() =>
                {
                    _game.Game.Components.Remove(caller);
                    _game.Game.Components.Remove(caller.Debug);
                    _game.Game.Services.RemoveService(typeof(DebugManager));
                });
            }
        }

        /// <summary>
        /// A caller of the debug tools: each frame it draws a red cube in the middle of the screen
        /// and, with the DebugManager's sprite batch, white texture and font, a lime square and a
        /// line of text in the top left corner, then reads the back buffer there.
        /// </summary>
        private sealed class DebugToolsCaller : DrawableGameComponent
        {
            /// <summary>
            /// Public so the cleanup in the test can remove the debug manager along with the
            /// caller.
            /// </summary>
            public readonly DebugManager Debug;
            /// <summary>
            /// Created on the first Draw, when GraphicsDevice is available, and then reused every
            /// frame.
            /// </summary>
            private CubePrimitive _cube;

            public DebugToolsCaller(Game game, DebugManager debug) : base(game)
            {
                Debug = debug;
                // Drawing last in the frame means no other component paints over the cube or the
                // square before their pixels are read back.
                DrawOrder = int.MaxValue;
            }

            public int DrawnFrames { get; private set; }
            public Color CubePixel { get; private set; }
            public Color RectanglePixel { get; private set; }

            public override void Draw(GameTime gameTime)
            {
                GraphicsDevice device = GraphicsDevice;
                if (_cube == null)
                    _cube = new CubePrimitive(device);
                // Fixed states keep the result independent of what earlier components left set.
                // With depth testing off, nothing already drawn can hide the cube.
                device.BlendState = BlendState.Opaque;
                device.DepthStencilState = DepthStencilState.None;
                device.RasterizerState = RasterizerState.CullCounterClockwise;
                // The camera at (0, 1, 3) looks at the origin, where the cube sits turned 0.5
                // radians about Y, so the cube covers the centre of the viewport.
                _cube.Draw(Matrix.CreateRotationY(0.5f), Matrix.CreateLookAt(new Vector3(0, 1, 3), Vector3.Zero, Vector3.Up),
                    Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 0.1f, 10f), Color.Red);

                Debug.SpriteBatch.Begin();
                // The square spans x and y from 10 to 29, so the pixel read at (20, 20) lies
                // inside it. The text starts at x 40, clear of that pixel.
                Debug.SpriteBatch.Draw(Debug.WhiteTexture, new Rectangle(10, 10, 20, 20), Color.Lime);
                Debug.SpriteBatch.DrawString(Debug.DebugFont, "DEBUG", new Vector2(40, 10), Color.White);
                Debug.SpriteBatch.End();

                var pixel = new Color[1];
                // Reads the single pixel at the viewport's centre, for example (640, 360) on a
                // 1280 by 720 viewport, from the back buffer as drawn so far this frame.
                device.GetBackBufferData(new Rectangle(device.Viewport.Width / 2, device.Viewport.Height / 2, 1, 1), pixel, 0, 1);
                CubePixel = pixel[0];
                device.GetBackBufferData(new Rectangle(20, 20, 1, 1), pixel, 0, 1);
                RectanglePixel = pixel[0];
                DrawnFrames++;
            }
        }

        [Fact, Order(160)]
        public void J20_MenuSongPlaysAtTheMenu()
        {
            _game.ToMainMenu();
            Assert.Equal(MediaState.Playing, _game.Get(() => MediaPlayer.State));
            // Assert.Same checks reference identity: the active song must be the game's own menu
            // song object.
            Assert.Same(_game.Game.MainMenuSong, _game.Get(() => MediaPlayer.Queue.ActiveSong));
            Assert.True(_game.Get(() => MediaPlayer.IsRepeating));
        }

        [Fact, Order(200)]
        public void J5_QuickRaceChoosesStyleLapsTrackAndCarThenBBacksOutToTheMenu()
        {
            _game.ToMainMenu();
            // Captured so the competitor list can be checked to end with player one's gamertag.
            string gamertag = _game.Get(() => SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag);
            _game.ChooseStyle("QUICK RACE", "BATTLE");
            _game.WaitForState("SelectTrackGameState");
            _game.WaitForText("SELECT CAR");
            Assert.Equal(GameType.QuickRace, HDRGame.gameType);
            Assert.Equal(RaceStyle.Battle, HDRGame.raceStyle);
            RaceManager races = _game.Races();
            // The three named drivers come first, and player one is competitor 3.
            Assert.Equal(new[] { "G Stranelli", "J Hunter", "S Danovic", gamertag },
                _game.Get(() => Enumerable.Range(0, 4).Select(i => races.getCompetitor(i).DriverName).ToArray()));

            // Laps 3 by default, 1..100 with wrap-around; tracks City 1..City 4, also wrapping.
            Assert.Equal("3", _game.FocusedText);
            // From the default of 3 laps, left steps down to 2 and 1, then wraps to the top value
            // of 100.
            PressExpectingFocus(GameHarness.DpadLeft, "2");
            PressExpectingFocus(GameHarness.DpadLeft, "1");
            PressExpectingFocus(GameHarness.DpadLeft, "100");
            // DpadDown moves the focus from the laps to the track, which starts at City 1. Left
            // from City 1 wraps to City 4.
            PressExpectingFocus(GameHarness.DpadDown, "City 1");
            PressExpectingFocus(GameHarness.DpadRight, "City 2");
            PressExpectingFocus(GameHarness.DpadLeft, "City 1");
            PressExpectingFocus(GameHarness.DpadLeft, "City 4");
            _game.Choose("SELECT CAR");
            _game.WaitForState("CarSelectGameState");
            // The laps chosen carry over. "City 4" is stored as Track 3, so the track number
            // counts from zero.
            Assert.Equal(100, HDRGame.Laps);
            Assert.Equal(3, HDRGame.Track);
            // In a Battle race the points settings stay at their defaults of 20.
            Assert.Equal(20, HDRGame.EliminationPoints);
            Assert.Equal(20, HDRGame.PokerPoints);

            // Left/right browse the six cars, wrapping; the menu song plays on until a race loads.
            _game.WaitForText("RACE!");
            // Car counts from zero. Two rights give 2, and three lefts give 1, 0, then wrap to 5,
            // the sixth car.
            Assert.Equal(0, _game.StateField<int>("Car"));
            _game.Press(GameHarness.DpadRight);
            _game.Press(GameHarness.DpadRight);
            Assert.Equal(2, _game.StateField<int>("Car"));
            _game.Press(GameHarness.DpadLeft);
            _game.Press(GameHarness.DpadLeft);
            _game.Press(GameHarness.DpadLeft);
            Assert.Equal(5, _game.StateField<int>("Car"));
            Assert.Equal(MediaState.Playing, _game.Get(() => MediaPlayer.State));

            // J19: the debug drawer draws through the car screen's camera.
            DebugDrawer drawer = _game.Get(() => new DebugDrawer(_game.Game));
            _game.Frames(5);
            _game.Do(() => _game.Game.Components.Remove(drawer));

            // B: back to a fresh track screen, B again: the session closes and the menu returns.
            _game.Press(GameHarness.B);
            _game.WaitForState("SelectTrackGameState");
            _game.WaitForText("SELECT CAR");
            // The laps show 3 again, which shows the track screen came back fresh rather than
            // keeping the 100 chosen above.
            Assert.Equal("3", _game.FocusedText);
            _game.BackToMenu();
            Assert.Null(_game.Get(() => SessionManager.CurrentSession));
        }

        [Fact, Order(210)]
        public void J5_TrackScreenCountsEliminationPointsOneToTenAndPokerPointsTwentyToFourHundred()
        {
            _game.ToMainMenu();
            _game.ChooseStyle("QUICK RACE", "ELIMINATION");
            _game.WaitForText("SELECT CAR");
            // Elimination points start at 5. Right counts up to 10 and wraps to 1, and left from 1
            // wraps back to 10.
            Assert.Equal("5", _game.FocusedText);
            foreach (string shown in new[] { "6", "7", "8", "9", "10", "1" })
                PressExpectingFocus(GameHarness.DpadRight, shown);
            PressExpectingFocus(GameHarness.DpadLeft, "10");
            _game.BackToMenu();

            _game.ChooseStyle("QUICK RACE", "POKER");
            _game.WaitForText("SELECT CAR");
            // Poker points start at 20 and step by 20. Left from 20 wraps to 400, and right from
            // 400 wraps to 20.
            Assert.Equal("20", _game.FocusedText);
            PressExpectingFocus(GameHarness.DpadRight, "40");
            PressExpectingFocus(GameHarness.DpadLeft, "20");
            PressExpectingFocus(GameHarness.DpadLeft, "400");
            PressExpectingFocus(GameHarness.DpadRight, "20");
            _game.BackToMenu();
        }

        [Fact, Order(300)]
        public void J6_SplitScreenWaitsForPlayerTwosStartThenOpensATwoPlayerSession()
        {
            _game.ToMainMenu();
            string gamertag = _game.Get(() => SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag);
            // The harness keeps every pad it attaches, so a second pad is added only once, even if
            // this test runs again in the same game.
            if (_game.Get(() => GameHarness.Field<List<IntPtr>>(_game, "_pads").Count) < 2)
                _game.AddPad();
            _game.Do(() =>
            {
                // Split screen is locked in trial mode, so it is opened here. Player2 is preset to
                // Four, so the assert after Start shows the game reassigned it to the pad that
                // pressed Start.
                Guide.SimulateTrialMode = false;
                HDRGame.Player2 = PlayerIndex.Four;
            });
            try
            {
                // B backs out of the wait for player two; the second time player two presses Start.
                _game.ChooseStyle("SPLITSCREEN", "BATTLE");
                _game.WaitForText("PLAYER TWO PRESS START");
                _game.Press(GameHarness.B);
                _game.WaitForText("QUICK RACE");
                Assert.DoesNotContain("PLAYER TWO PRESS START", _game.VisibleTexts());
                _game.ChooseStyle("SPLITSCREEN", "POKER");
                _game.WaitForText("PLAYER TWO PRESS START");
                Assert.Equal(GameType.SplitScreen, HDRGame.gameType);
                Assert.Equal(RaceStyle.Poker, HDRGame.raceStyle);
                // While the game waits for player two, no session exists yet.
                Assert.Null(_game.Get(() => SessionManager.CurrentSession));

                // Start on the second pad (pad index 1) is what opens the two-player session and
                // the track screen.
                _game.Press(GameHarness.Start, 1);
                _game.WaitForState("SelectTrackGameState");
                Assert.Equal(PlayerIndex.Two, HDRGame.Player2);
                Assert.NotNull(_game.Get(() => SessionManager.CurrentSession));
                RaceManager races = _game.Races();
                Assert.Equal(new[] { gamertag, "Player 2" }, _game.Get(() => new[] { races.getCompetitor(0).DriverName, races.getCompetitor(1).DriverName }));
                _game.WaitForText("SELECT CAR");
                Assert.Equal("20", _game.FocusedText);
            }
            finally
            {
                // Trial mode goes back on before BackToMenu. FULL GAME reappearing below confirms
                // it.
                _game.Do(() => Guide.SimulateTrialMode = true);
            }
            _game.BackToMenu();
            Assert.Contains("FULL GAME", _game.VisibleTexts());
        }

        [Fact, Order(350)]
        public void J7_CareerContinuesTheCupInProgressOrStartsANewOneOnTheCarScreen()
        {
            _game.ToMainMenu();
            string gamertag = _game.Get(() => SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag);
            RaceManager races = _game.Races();
            // As a saved career leaves it: cups 0..2 open, the second cup in progress at its third track.
            _game.Do(() =>
            {
                Guide.SimulateTrialMode = false;
                races.FarthestCup = Cups.EliminationCup;
                races.ContinueCup = Cups.BattleCupExtreme;
                races.ContinueTrack = 2;
                new[] { 6, 2, 0, 10 }.CopyTo(races.SavedPoints, 0);
            });
            try
            {
                _game.Choose("CAREER");
                _game.WaitForState("CupSelectGameState");
                _game.WaitForText("START");
                Assert.Equal(GameType.Career, HDRGame.gameType);
                Assert.Equal("START", _game.FocusedText);

                // Right/left browse cups 0..FarthestCup, wrapping; the cup in progress offers CONTINUE / RESTART.
                PressExpectingCup(GameHarness.DpadRight, 1, "CONTINUE");
                Assert.Contains("RESTART", _game.VisibleTexts());
                Assert.DoesNotContain("START", _game.VisibleTexts());
                PressExpectingCup(GameHarness.DpadRight, 2, "START");
                PressExpectingCup(GameHarness.DpadRight, 0, "START");
                PressExpectingCup(GameHarness.DpadLeft, 2, "START");
                PressExpectingCup(GameHarness.DpadLeft, 1, "CONTINUE");

                // A on CONTINUE resumes cup 1 at track index 2. The points of all four competitors
                // are taken from SavedPoints in slot order.
                _game.Press(GameHarness.A);
                _game.WaitForState("CarSelectGameState");
                Assert.Equal(Cups.BattleCupExtreme, races.CurrentCup);
                Assert.Equal(Tracks.Track3, races.CurrentTrack);
                Assert.Equal(6, HDRGame.Laps);
                Assert.Equal(2, HDRGame.Track);
                Assert.Equal(RaceStyle.Battle, HDRGame.raceStyle);
                Assert.Equal(gamertag, _game.Get(() => races.getCompetitor(3).DriverName));
                Assert.Equal(new[] { 6, 2, 0, 10 }, _game.Get(() => Enumerable.Range(0, 4).Select(i => races.getCompetitor(i).Points).ToArray()));

                // B returns to the cup screen (at the first cup); START begins that cup afresh.
                _game.WaitForText("RACE!");
                _game.Press(GameHarness.B);
                _game.WaitForState("CupSelectGameState");
                _game.WaitForText("START");
                _game.Press(GameHarness.A);
                // B during the fade that START's click begins starts no second way out.
                _game.WaitUntil(() => GameHarness.Field<bool>(GTAttack.Core.Application.Instance, "_fadeRunning")
                    && GameHarness.Field<float>(GTAttack.Core.Application.Instance, "_fadeTo") == 1, 3, "the fade out");
                _game.Press(GameHarness.B);
                _game.WaitForState("CarSelectGameState");
                // Starting a cup afresh moves the continue point to this cup's first track and
                // clears all saved points.
                Assert.Equal(Cups.BattleCup, races.CurrentCup);
                Assert.Equal(Cups.BattleCup, races.ContinueCup);
                Assert.Equal(Tracks.Track1, races.CurrentTrack);
                Assert.Equal(0, races.ContinueTrack);
                Assert.Equal(new[] { 0, 0, 0, 0 }, races.SavedPoints);
                Assert.Equal(3, HDRGame.Laps);
                Assert.Equal(0, _game.Get(() => races.getCompetitor(3).Points));

                _game.WaitForText("RACE!");
                _game.Press(GameHarness.B);
                _game.WaitForState("CupSelectGameState");
                // Cup 0 is now the cup in progress, so the cup screen offers CONTINUE where it
                // showed START before.
                _game.WaitForText("CONTINUE");
            }
            finally
            {
                // Trial mode and the career are put back even on failure, because the shared game
                // carries them into later tests.
                _game.Do(() => Guide.SimulateTrialMode = true);
                _game.ForgetCareer();
            }
            _game.BackToMenu();
            Assert.Null(_game.Get(() => SessionManager.CurrentSession));
        }

        [Fact, Order(390)]
        public void J18_PlayerOneSigningOutReturnsToPressStartAndSigningInReloadsTheSave()
        {
            _game.ToMainMenu();
            string gamertag = _game.Get(() => SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag);
            RaceManager races = _game.Races();
            SaveManager saves = _game.Get(() => GTAttack.Core.Application.SunBurn.GetManager<SaveManager>(true));
            _game.ChooseStyle("QUICK RACE", "BATTLE");
            _game.WaitForState("SelectTrackGameState");
            _game.WaitForText("SELECT CAR");
            try
            {
                _game.Do(() =>
                {
                    // The save records EliminationCup, and memory is then set back to BattleCup.
                    // Finding EliminationCup after signing in again can only come from reading the
                    // save.
                    races.FarthestCup = Cups.EliminationCup;
                    saves.SaveGame();
                    races.FarthestCup = Cups.BattleCup;
                });
                // Signing out from the track screen must drop the session and player one's
                // identity and bring back the title.
                _game.Do(() => SignedInGamer.SignOut(PlayerIndex.One));
                _game.WaitForState("MainMenuGameState");
                _game.WaitForText("PRESS START");
                Assert.Null(_game.Get(() => SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One)));
                Assert.Null(_game.Get(() => SessionManager.CurrentSession));

                // Signing in again and pressing Start at the title reads the save back.
                _game.Do(() => SignedInGamer.SignIn(PlayerIndex.One, gamertag));
                _game.ToMainMenu();
                Assert.Equal(gamertag, _game.Get(() => ((LiveIdentifiedPlayer)SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One)).Gamer.Gamertag));
                Assert.Equal(Cups.EliminationCup, races.FarthestCup);
            }
            finally
            {
                // Runs even on failure, so later tests still have player one signed in.
                _game.SignInAgain(gamertag);
                _game.ForgetCareer();
            }
        }

        [Fact, Order(395)]
        public void J18_SigningOutBeforeTheMenuOrDuringAFadeBringsBackOnlyTheTitle()
        {
            _game.ToMainMenu();
            string gamertag = _game.Get(() => SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag);
            try
            {
                // B on the track screen, then a sign-out during its fade.
                _game.ChooseStyle("QUICK RACE", "BATTLE");
                _game.WaitForText("SELECT CAR");
                _game.Press(GameHarness.B);
                SignOutToTheTitle(gamertag);

                // Start at the title, then a sign-out before the menu appears.
                _game.WaitUntil(() => GameHarness.Field<Indiefreaks.AceOnSteroids.Layers.PressStartLayer>(
                    GTAttack.Core.Application.GameState, "_pressStartLayer").Alpha == 1, 10, "the title");
                _game.Frames(5);
                _game.Press(GameHarness.Start);
                SignOutToTheTitle(gamertag);

                // B on the car screen, then a sign-out during its fade.
                _game.ToMainMenu();
                _game.ChooseStyle("QUICK RACE", "BATTLE");
                _game.WaitForText("SELECT CAR");
                _game.Choose("SELECT CAR");
                _game.WaitForText("RACE!");
                _game.Press(GameHarness.B);
                SignOutToTheTitle(gamertag);
            }
            finally
            {
                _game.SignInAgain(gamertag);
            }
            _game.ToMainMenu();
        }

        /// <summary>
        /// Signs player one out, waits for a new title and, past the second the left screen was
        /// waiting for, checks that the title alone is shown; then signs player one in again.
        /// </summary>
        private void SignOutToTheTitle(string gamertag)
        {
            // The state object at the moment of sign-out is kept, so the wait below can tell when
            // a different state has replaced it.
            object left = _game.Get(() => GTAttack.Core.Application.GameState);
            _game.Do(() => SignedInGamer.SignOut(PlayerIndex.One));
            _game.WaitUntil(() => GTAttack.Core.Application.GameState != left, 5, "a new state");
            _game.WaitForText("PRESS START");
            _game.Frames(45);
            Assert.Equal("MainMenuGameState", _game.State);
            // Exactly one visible text means no menu or screen left over from before the sign-out
            // appeared on top of the title.
            Assert.Equal(new[] { "PRESS START" }, _game.VisibleTexts());
            _game.Do(() => SignedInGamer.SignIn(PlayerIndex.One, gamertag));
        }

        /// <summary> Presses a pad button and checks the focused button's text afterwards. </summary>
        private void PressExpectingFocus(int button, string shown)
        {
            _game.Press(button);
            Assert.Equal(shown, _game.FocusedText);
        }

        /// <summary> Presses left/right on the cup screen and checks the cup and its focused choice. </summary>
        private void PressExpectingCup(int button, int cup, string choice)
        {
            _game.Press(button);
            Assert.Equal(cup, _game.StateField<int>("Cup"));
            Assert.Equal(choice, _game.FocusedText);
        }

        [Fact, Order(9999)]
        public void J3_ExitEndsTheGameAndStopsTheMusic()
        {
            _game.ToMainMenu();
            Assert.Equal(MediaState.Playing, _game.Get(() => MediaPlayer.State));
            // Nullable, so null means the Exiting event never ran.
            MediaState? musicOnExiting = null;
            // The handler is attached on the game thread and records the music state at the moment
            // the game begins exiting.
            _game.Do(() => _game.Game.Exiting += (sender, e) => musicOnExiting = MediaPlayer.State);
            _game.Choose("EXIT");
            // Polls up to 200 times, 50 ms apart, so the game has about ten seconds to end.
            for (int i = 0; i < 200 && !_game.Exited; i++)
                Thread.Sleep(50);
            Assert.True(_game.Exited, "the game ended");
            // A null Failure means the game thread's Run returned normally rather than ending by
            // an exception.
            Assert.Null(_game.Failure);
            Assert.Equal(MediaState.Stopped, musicOnExiting);
        }
    }
}

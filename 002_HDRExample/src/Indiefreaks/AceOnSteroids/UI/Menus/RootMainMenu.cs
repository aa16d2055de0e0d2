/*
 * Builds the main menu screen for logical player one: seven buttons and, in trial mode, two NOT IN
 * DEMO labels, a FULL GAME button and a hidden purchase menu registered with the GUI manager. The
 * constructor creates and loads every button and wires the exit, career and trial clicks.
 * LoadContent must then run to lay the items out in a centred column, because positions depend on
 * the loaded background textures. The trial button fades the purchase menu in and hands it focus,
 * and the purchase handlers fade it out and return focus here, removing trial-only items once a
 * purchase completes.
 */
using System;
using BEPUphysics;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Sessions;
using GTAttack.Sessions.Local;
using GTAttack.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.AceOnSteroids.UI.Menus
{
    public class RootMainMenu : Screen
    {
        public MenuButton _playMenuItem;
        public MenuButton _careerMenuItem;
        public MenuButton _xboxlive;
        public MenuButton _splitScreen;
        public MenuButton _controlsmenubutton;
        public MenuButton _exitMenuItem;
        public Label lockedlabel;
        public Label lockedlabel2;
        public MenuButton _instructionsbutton;
        readonly MenuButton _trialMenuItem;
        readonly XboxTrialMenu _trialMenu;

        public RootMainMenu()
            : base(true, true, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
        {
            _playMenuItem = new MenuButton("QUICK RACE", true)
            {
            };
             // Each button loads its sounds from whichever of the two content managers
             // HDRGame.Use1 selects; the trial-only items load from Application.ContentManager
             // instead.
             _playMenuItem.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);

             _splitScreen = new MenuButton("SPLITSCREEN", false)
             {
             };
             _splitScreen.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);

            _careerMenuItem = new MenuButton("CAREER", false)
            {
            };
            _careerMenuItem.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            // Career was built with loseFocusOnClick false, so this handler runs at once and the
            // screen keeps focus.
            _careerMenuItem.Clicked += OnCareerMenuItemClicked;

            // All three trial-mode blocks test Guide.IsTrialMode, so the labels, the FULL GAME
            // button and the trial menu either all exist or none do; later handlers rely on that.
            if (Guide.IsTrialMode)
            {
                lockedlabel = new Label("Fonts/GuiFont", "NOT IN DEMO");

                lockedlabel.LoadContent(null, Application.ContentManager);

                lockedlabel2 = new Label("Fonts/GuiFont", "NOT IN DEMO");

                lockedlabel2.LoadContent(null, Application.ContentManager);
            }
            _xboxlive = new MenuButton("ONLINE", true)
            {

            };
             _xboxlive.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);

             _controlsmenubutton = new MenuButton("CONTROLS", true)
             {

             };
              _controlsmenubutton.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);

               _instructionsbutton = new MenuButton("HOW TO PLAY", true)
               {

               };
               _instructionsbutton.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);

             // Items are added top to bottom in the same order LoadContent stacks them, with FULL
             // GAME before HOW TO PLAY and EXIT last.
             Add(_playMenuItem);
            Add(_splitScreen);
            Add(_careerMenuItem);
            Add(_xboxlive);
            Add(_controlsmenubutton);
            if (Guide.IsTrialMode)
            {
                Add(lockedlabel);
                Add(lockedlabel2);

            }

            if (Guide.IsTrialMode)
            {
                _trialMenuItem = new MenuButton("FULL GAME", true)
                {
                };
                _trialMenuItem.LoadContent(null, Application.ContentManager);
                _trialMenuItem.Clicked += OnTrialMenuItemClicked;
                Add(_trialMenuItem);
            }
            if (Guide.IsTrialMode)
            {
                _trialMenu = new XboxTrialMenu { IsVisible = false };
                _trialMenu.PurchaseCancelled += OnPurchaseCancelled;
                _trialMenu.PurchaseCompleted += OnPurchaseCompleted;
                // The purchase menu is a separate screen, registered with the GUI manager up front
                // and kept invisible until the FULL GAME button fades it in.
                Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(_trialMenu);

            }

            _exitMenuItem = new MenuButton("EXIT", true)
            {
            };
            _exitMenuItem.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            _exitMenuItem.Clicked += OnApplicationExit;
            Add(_instructionsbutton);
            Add(_exitMenuItem);
        }

        /// <summary>
        /// Only detaches the career handler; the exit and trial handlers stay attached.
        /// </summary>
        public void RemoveHandlers()
        {
            _careerMenuItem.Clicked -= OnCareerMenuItemClicked;
        }

        ~RootMainMenu()
        {
        }

        void OnApplicationExit(object sender, EventArgs e)
        {
            // Fades the music from its current volume to 0 over 0.5 s, setting volume only while a
            // track plays, and a matching 0.5 s timer exits after the fade.
            Interpolator.Create(MediaPlayer.Volume, 0, 0.5f,
                step =>
                {
                    if (MediaPlayer.State == MediaState.Playing)
                    {
                        MediaPlayer.Volume = step.Value;
                    }
                }, null);
            Timer.Create(0.5f, false, tick => Application.Instance.Exit());
        }

        void OnCareerMenuItemClicked(object sender, EventArgs e)
        {
            // In trial mode career is locked: focus is set again and no session starts.
            if (Guide.IsTrialMode) { HasFocus = true; return; }
            HDRExample.HDRGame.gameType = GameType.Career;
            // Career mode is recorded in the static game type before the single-player session is
            // created.
            Application.SunBurn.GetManager<ISessionManager>(true).CreateSinglePlayerSession();
        }
        void OnTrialMenuItemClicked(object sender, EventArgs e)
        {
            // The root hides at once while the purchase menu fades from alpha 0 to 1 over 0.5 s;
            // the menu takes focus only when the fade completes.
            Interpolator.Create(0, 1, 0.5f,
                                step => _trialMenu.Alpha = step.Value,
                                completed => _trialMenu.SetFocus());
            IsVisible = false;
            _trialMenu.IsVisible = true;
        }

        void OnPurchaseCancelled(object sender, EventArgs e)
        {
            // Focus leaves the purchase menu before its 0.5 s fade-out; once faded it is hidden,
            // and the root gets focus back and becomes visible again.
            _trialMenu.LoseFocus();
            Interpolator.Create(1, 0, 0.5f,
                                step => _trialMenu.Alpha = step.Value,
                                completed =>
                                {
                                    _trialMenu.IsVisible = false;
                                    SetFocus();
                                    IsVisible = true;
                                });
        }

        void OnPurchaseCompleted(object sender, EventArgs e)
        {
            _trialMenu.LoseFocus();
            Interpolator.Create(1, 0, 0.5f,
                                step => _trialMenu.Alpha = step.Value,
                                completed =>
                                {
                                    _trialMenu.IsVisible = false;
                                    SetFocus();
                                    IsVisible = true;
                                    // These labels exist whenever this handler can run, because it
                                    // is only subscribed in trial mode, where they are created.
                                    lockedlabel.IsVisible = false;
                                    lockedlabel2.IsVisible = false;
                                });

            // The FULL GAME button is hidden and removed right away rather than after the fade.
            _trialMenuItem.IsVisible = false;
            _trialMenuItem.LoseFocus();
            Remove(_trialMenuItem);
        }
        #region Content Loading

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // The catalogue and manager arguments are unused; the purchase menu loads from
            // Application.ContentManager.
            if (Guide.IsTrialMode)
            {
                _trialMenu.LoadContent(null, Application.ContentManager);
            }

            // Layout is a centred column on a 48-pixel step around y = half height minus 50. At
            // 1280x720, x is 640 and y is 310, so QUICK RACE sits at 238 and EXIT at 574.
            int x = Application.Graphics.PreferredBackBufferWidth / 2;
            int y = Application.Graphics.PreferredBackBufferHeight / 2 - 50;

            // Subtracting half the background width centres each button on x.
            _playMenuItem.X = x - _playMenuItem.Selected.BackgroundTexture.Width / 2;
            _playMenuItem.Y = y - 72;
            _playMenuItem.CenterTextOnBackground();

            _splitScreen.X = x - _splitScreen.Selected.BackgroundTexture.Width / 2;
            _splitScreen.Y = y - 24;
            _splitScreen.CenterTextOnBackground();

            _careerMenuItem.X = x - _careerMenuItem.Selected.BackgroundTexture.Width / 2;
            _careerMenuItem.Y = y - 24 + 48;
            _careerMenuItem.CenterTextOnBackground();

            if (lockedlabel != null)
            {
                // The NOT IN DEMO labels sit 20 px right of the career and split-screen buttons
                // and 30 px below their tops.
                lockedlabel.X = _careerMenuItem.X + _careerMenuItem.Selected.BackgroundTexture.Width + 20;
                lockedlabel.Y = _careerMenuItem.Y + 30;
                lockedlabel2.X = _splitScreen.X + _splitScreen.Selected.BackgroundTexture.Width + 20;
                lockedlabel2.Y = _splitScreen.Y + 30;
            }
            _xboxlive.X = x - _xboxlive.Selected.BackgroundTexture.Width / 2;
            _xboxlive.Y = y + 24 + 48;
            _xboxlive.CenterTextOnBackground();

            _controlsmenubutton.X = x - _controlsmenubutton.Selected.BackgroundTexture.Width / 2;
            _controlsmenubutton.Y = y + 72 + 48;
            _controlsmenubutton.CenterTextOnBackground();

            if (Guide.IsTrialMode)
            {
                _trialMenuItem.X = x - _trialMenuItem.Selected.BackgroundTexture.Width / 2;
                // The FULL GAME slot at y + 168 stays empty outside trial mode, since HOW TO PLAY
                // keeps its fixed position below it.
                _trialMenuItem.Y = y + 120 + 48;
                _trialMenuItem.CenterTextOnBackground();
            }
            _instructionsbutton.X = x - _instructionsbutton.Selected.BackgroundTexture.Width / 2;
            _instructionsbutton.Y = y + 168 + 48;
            _instructionsbutton.CenterTextOnBackground();

            _exitMenuItem.X = x - _exitMenuItem.Selected.BackgroundTexture.Width / 2;
            _exitMenuItem.Y = y + 216 + 48;
            _exitMenuItem.CenterTextOnBackground();
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }

        #endregion
    }
}

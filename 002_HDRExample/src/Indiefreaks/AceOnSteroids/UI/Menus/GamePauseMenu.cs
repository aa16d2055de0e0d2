/*
 * Builds the in-game pause screen, with a PAUSE label and CONTINUE, TRY AGAIN and MAIN MENU
 * buttons; TRY AGAIN is left out of Live games. Button clicks, and the back button for CONTINUE,
 * are re-raised as the menu's own events with the menu as sender, so the owner subscribes to the
 * menu rather than to each button. LoadContent loads every control and then lays them out around
 * the centre of the back buffer.
 */
using System;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Sessions;
using GTAttack.Logic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Indiefreaks.AceOnSteroids.UI.Menus
{
    public class GamePauseMenu : Screen, IContentHost
    {
        private readonly Label _pauseLabel;
        private readonly MenuButton _continueButton;
        private readonly MenuButton _tryAgainButton;
        private readonly MenuButton _returnToMainMenu;

        public event EventHandler ContinueButtonClicked;
        public event EventHandler TryAgainButtonClicked;
        public event EventHandler ReturnToMainMenuButtonClicked;

        /// <summary>
        /// Only player one's input drives this menu.
        /// </summary>
        public GamePauseMenu()
            : base(true, true, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
        {
            // Back acts like CONTINUE and raises ContinueButtonClicked.
            BackButtonPressed += OnContinueButtonClicked;
            _pauseLabel = new Label("Fonts/GuiFontBig", "PAUSE");

            _continueButton = new MenuButton("CONTINUE", true);
            _continueButton.Clicked += new EventHandler(OnContinueButtonClicked);

            // The try-again button is created only outside Live games, so it stays null in them.
            if (HDRExample.HDRGame.gameType != GameType.Live)
            {
                _tryAgainButton = new MenuButton("TRY AGAIN", true);
                _tryAgainButton.Clicked += new EventHandler(OnTryAgainButtonClicked);
            }

            _returnToMainMenu = new MenuButton("MAIN MENU", true);
            _returnToMainMenu.Clicked += new EventHandler(OnReturnToMainMenuButtonClicked);

            Add(_pauseLabel);
            Add(_continueButton);
            if (HDRExample.HDRGame.gameType != GameType.Live)
            {
                Add(_tryAgainButton);
            }
            Add(_returnToMainMenu);
        }

        #region events

        /// <summary>
        /// The finalizer unhooks the same handlers. _tryAgainButton is null when the menu was
        /// built for a Live game; gameType may have changed since, so the button itself is tested.
        /// </summary>
        ~GamePauseMenu()
        {
            // Removing a newly made delegate works because delegates compare equal by target and
            // method.
            _continueButton.Clicked -= new EventHandler(OnContinueButtonClicked);
            if (_tryAgainButton != null)
            {
                _tryAgainButton.Clicked -= new EventHandler(OnTryAgainButtonClicked);
            }
            _returnToMainMenu.Clicked -= new EventHandler(OnReturnToMainMenuButtonClicked);
        }

        /// <summary>
        /// Re-raises the click with this menu as sender and empty args; it does nothing when there
        /// are no subscribers.
        /// </summary>
        private void OnContinueButtonClicked(object sender, EventArgs e)
        {
            if (ContinueButtonClicked != null)
                ContinueButtonClicked(this, EventArgs.Empty);
        }

        private void OnTryAgainButtonClicked(object sender, EventArgs e)
        {
            if (TryAgainButtonClicked != null)
                TryAgainButtonClicked(this, EventArgs.Empty);
        }

        private void OnReturnToMainMenuButtonClicked(object sender, EventArgs e)
        {
            if (ReturnToMainMenuButtonClicked != null)
                ReturnToMainMenuButtonClicked(this, EventArgs.Empty);
        }
        #endregion

        #region Load / Unload
        public void LoadContent(GTAttack.Core.IContentCatalogue catalogue, Microsoft.Xna.Framework.Content.ContentManager manager)
        {
            // The passed catalogue and manager are ignored; every control loads from one of
            // HDRGame's two content managers, chosen by Use1.
            _pauseLabel.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            _continueButton.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            // The button exists only if gameType was not Live in the constructor, so this test
            // relies on gameType still holding that value.
            if (HDRExample.HDRGame.gameType != GameType.Live)
            {
                _tryAgainButton.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            }
             _returnToMainMenu.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            
             // Layout example with a 1280x720 back buffer: xMiddle is 640 and yMiddle is 360,
             // which puts CONTINUE at y 300, TRY AGAIN at 360 and MAIN MENU at 420.
             int xMiddle = Application.Graphics.PreferredBackBufferWidth / 2;
            int yMiddle = Application.Graphics.PreferredBackBufferHeight / 2;

            // center the label
            _pauseLabel.X = xMiddle - _pauseLabel.Width / 2;
            _pauseLabel.Y = 100;

            // Buttons are centred using half the width of their selected background texture, which
            // is available only after LoadContent.
            _continueButton.X = xMiddle - _continueButton.Selected.BackgroundTexture.Width / 2;
            _continueButton.Y = yMiddle - 60;
            _continueButton.CenterTextOnBackground();
            
            if (HDRExample.HDRGame.gameType != GameType.Live)
            {
                _tryAgainButton.X = xMiddle - _tryAgainButton.Selected.BackgroundTexture.Width / 2;
                _tryAgainButton.Y = yMiddle;
                _tryAgainButton.CenterTextOnBackground();
            }
            _returnToMainMenu.X = xMiddle - _returnToMainMenu.Selected.BackgroundTexture.Width / 2;
            // In Live games MAIN MENU moves up into the slot TRY AGAIN would have used, so the
            // stack has no gap.
            _returnToMainMenu.Y = HDRExample.HDRGame.gameType != GameType.Live ? yMiddle + 60 : yMiddle;
            _returnToMainMenu.CenterTextOnBackground();
        }

        public void UnloadContent(GTAttack.Core.IContentCatalogue catalogue)
        {
        }
        #endregion
    }
}

using System;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Rendering;
using HDRExample.Screens;
using Indiefreaks.AceOnSteroids.UI.Menus;
using Microsoft.Xna.Framework.Content;

namespace Indiefreaks.AceOnSteroids.Layers
{
    /// <summary>
    /// Holds the race's pause menu. The menu joins the GUI hidden when the layer loads; Activate
    /// shows and focuses it. Its buttons are handed to the race (Track1): CONTINUE (or B) resumes,
    /// TRY AGAIN restarts the track and MAIN MENU leaves the race.
    /// </summary>
    public class GamePauseMenuLayer : Layer
    {
        private readonly GamePauseMenu _pauseMenu;

        public GamePauseMenuLayer(GameState gameState) : base(gameState)
        {
            _pauseMenu = new GamePauseMenu { IsVisible = false };
            _pauseMenu.ContinueButtonClicked += OnContinueButtonClicked;
            _pauseMenu.TryAgainButtonClicked += OnTryAgainButtonClicked;
            _pauseMenu.ReturnToMainMenuButtonClicked += OnReturnToMainMenuButtonClicked;
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            _pauseMenu.LoadContent(catalogue, manager);
            GameState.SunBurn.GetManager<IGuiManager>(true).AddScreen(_pauseMenu);
        }

        public void Activate()
        {
            IsVisible = true;
            _pauseMenu.IsVisible = true;
            _pauseMenu.SetFocus();
        }

        public void Deactivate()
        {
            _pauseMenu.LoseFocus();
            _pauseMenu.IsVisible = false;
            IsVisible = false;
        }

        private void OnContinueButtonClicked(object sender, EventArgs e)
        {
            ((Track1)GameState).HidePauseMenu();
        }

        /// <summary>
        /// The race stays paused while the track closes and loads again.
        /// </summary>
        private void OnTryAgainButtonClicked(object sender, EventArgs e)
        {
            Deactivate();
            ((Track1)GameState).OnRestartLevel();
        }

        private void OnReturnToMainMenuButtonClicked(object sender, EventArgs e)
        {
            Deactivate();
            ((Track1)GameState).OnReturnToMainMenu();
        }
    }
}

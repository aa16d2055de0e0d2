/*
 * Holds the trial menu and fades it in or out. The menu is created hidden and added to the GUI
 * once the game state finishes loading. Activate and Deactivate then drive its Alpha with an
 * interpolator over 0.5 and switch visibility and focus around the fade.
 */
using System;
using GTAttack.Core;
using GTAttack.Rendering;
using GTAttack.GUI;
using Indiefreaks.AceOnSteroids.UI.Menus;
using Microsoft.Xna.Framework.Content;

namespace Indiefreaks.AceOnSteroids.Layers
{    
    public class TrialLayer : Layer
    {
        private readonly XboxTrialMenu _trialMenu;

        public TrialLayer(GameState gameState) : base(gameState)
        {
            _trialMenu = new XboxTrialMenu {IsVisible = false};
            GameState.LoadingCompleted += (s, e) =>
                                          {
                                              Application.SunBurn.GetManager<IGuiManager>().AddScreen(_trialMenu);
                                          };
        }

        public void Activate()
        {
            _trialMenu.Alpha = 0f;
            _trialMenu.IsVisible = true;
            // Focus is set only after the fade-in completes, so the menu is not focused while its
            // Alpha is still rising.
            Interpolator.Create(0f, 1f, 0.5f, (step) =>
                                  {
                                      _trialMenu.Alpha = step.Value;
                                  },
                                  (_) =>
                                  {
                                      _trialMenu.SetFocus();                                      
                                  });

        }

        public void Deactivate()
        {
            _trialMenu.Alpha = 1f;
            // Focus is dropped at once, before the fade-out starts; visibility is turned off only
            // when the fade ends.
            _trialMenu.LoseFocus();
            Interpolator.Create(1f, 0f, 0.5f, (step) =>
                                  {
                                      _trialMenu.Alpha = step.Value;
                                  }, (_) =>
                                  {
                                      _trialMenu.IsVisible = false;
                                  });
        }

        /// <summary>
        /// Both purchase outcomes close the menu through the same fade-out.
        /// </summary>
        private void OnPurchaseCancelled(Object sender, EventArgs e)
        {
            Deactivate();
        }

        private void OnPurchaseCompleted(Object sender, EventArgs e)
        {
            Deactivate();
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
           
        }
    }
}

/*
 * Shows a two-button trial screen driven by the first identified local player's input. The
 * purchase button opens the Xbox Live Marketplace, while the cancel button and the back button
 * both raise PurchaseCancelled. Update raises PurchaseCompleted whenever the game is no longer in
 * trial mode. LoadContent must run before the screen is drawn, because it loads the button
 * textures and uses their widths to center the buttons horizontally.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Logic;
using GTAttack.Sessions;
using GTAttack.Sessions.Live;


namespace Indiefreaks.AceOnSteroids.UI.Menus
{
    public class XboxTrialMenu : Screen
    {
        #region Variables

        MenuButton _buyGameMenuItem;
        MenuButton _cancelMenuItem;

        #endregion

        #region Events

        public event EventHandler PurchaseCancelled;
        public event EventHandler PurchaseCompleted;

        #endregion

        #region Constructors

        public XboxTrialMenu():
            base(true, true,
            SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
        {
            Alpha = 0;

            _buyGameMenuItem = new MenuButton("PURCHASE", false);
            _buyGameMenuItem.Clicked += OnBuyGameMenuItemClickked;

            _cancelMenuItem = new MenuButton("MAIN MENU", true);
            _cancelMenuItem.Clicked += OnCancelMenuItemClicked;

            // The back button is routed to the cancel handler, so backing out counts as cancelling
            // the purchase.
            BackButtonPressed += OnCancelMenuItemClicked;

            Add(_buyGameMenuItem);
            Add(_cancelMenuItem);
        }

        #endregion

        private void OnCancelMenuItemClicked(object sender, EventArgs e)
        {
            if (PurchaseCancelled != null)
                PurchaseCancelled(this, EventArgs.Empty);
        }

        private void OnBuyGameMenuItemClickked(object sender, EventArgs e)
        {
            // The Marketplace opens only if the Guide is not already showing and the player at
            // this screen's input index is a Live player whose privileges allow purchases.
            // Otherwise the click does nothing.
            if (!Guide.IsVisible &&
                SessionManager.LocalPlayers[PlayerInput.PlayerIndex] != null &&
                SessionManager.LocalPlayers[PlayerInput.PlayerIndex] is LiveIdentifiedPlayer &&
                ((LiveIdentifiedPlayer)SessionManager.LocalPlayers[PlayerInput.PlayerIndex]).Gamer.Privileges.AllowPurchaseContent)
            {
                Guide.ShowMarketplace(PlayerInput.PlayerIndex);
                HasFocus = true;
            }
        }

        #region Public Methods

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        { 
            // The content manager is picked by HDRGame.Use1.
            _buyGameMenuItem.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            _cancelMenuItem.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);

            // Centers the button on the back buffer. For example, with a width of 1280 and a
            // texture width of 400, X is 640 - 200 = 440.
            _buyGameMenuItem.X = Application.Graphics.PreferredBackBufferWidth / 2 -
                _buyGameMenuItem.Selected.BackgroundTexture.Width / 2;
            _buyGameMenuItem.Y = 300;
            _buyGameMenuItem.CenterTextOnBackground();

            _cancelMenuItem.X = Application.Graphics.PreferredBackBufferWidth / 2 -
            _cancelMenuItem.Selected.BackgroundTexture.Width / 2;
            // The cancel button sits 48 pixels below the purchase button, at Y = 348.
            _cancelMenuItem.Y = _buyGameMenuItem.Y + 48;
            _cancelMenuItem.CenterTextOnBackground();
        }

        public void UnloadContent(IContentCatalogue catalogue)
        { }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // This check runs on every Update call, so PurchaseCompleted fires repeatedly, not
            // just once, for as long as the game is out of trial mode.
            if (!Guide.IsTrialMode)
            {
                if (PurchaseCompleted != null)
                    PurchaseCompleted(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}

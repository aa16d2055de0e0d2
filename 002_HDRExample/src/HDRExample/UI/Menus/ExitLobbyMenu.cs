/*
 * Shows a screen with two buttons, labelled CONTINUE and QUIT, driven by the first logical
 * player's input: the constructor creates and loads both buttons, and LoadContent must run
 * afterwards to center them on the back buffer.
 */
using GTAttack.Core;
using GTAttack.GUI;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GTAttack.Sessions;
using GTAttack.Logic;
using Indiefreaks.AceOnSteroids.UI;

namespace HDRExample.UI.Menus
{
    public class ExitLobbyMenu:Screen
    {
        public MenuButton continuemenubutton;
        public MenuButton quitmenubutton;

        public ExitLobbyMenu():base(true, true, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
        {
            continuemenubutton = new MenuButton("CONTINUE", true);
            continuemenubutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);

            quitmenubutton = new MenuButton("QUIT", true);
            quitmenubutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);

            Add(continuemenubutton);
            Add(quitmenubutton);
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            int halfWidth = Application.Graphics.PreferredBackBufferWidth / 2;
            int halfHeight = Application.Graphics.PreferredBackBufferHeight / 2;

            // Centering uses the width of the selected-state background texture, so a button 200
            // wide on a 1280-wide buffer gets X = 640 - 100 = 540.
            continuemenubutton.X = halfWidth - continuemenubutton.Selected.BackgroundTexture.Width / 2;
            // The buttons sit 72 and 24 pixels above the vertical midpoint, 48 apart, so QUIT
            // appears below CONTINUE.
            continuemenubutton.Y = halfHeight - 72;
            continuemenubutton.CenterTextOnBackground();

            quitmenubutton.X = halfWidth - quitmenubutton.Selected.BackgroundTexture.Width / 2;
            quitmenubutton.Y = halfHeight - 24;
            quitmenubutton.CenterTextOnBackground();
        }
    }
}

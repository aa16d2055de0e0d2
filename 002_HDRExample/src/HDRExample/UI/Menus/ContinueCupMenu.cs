/*
 * Builds a two-button screen offering CONTINUE and RESTART, driven by player one's input. The
 * constructor creates each button and loads its content from whichever content manager
 * HDRGame.Use1 selects. LoadContent then places the buttons at fixed coordinates, so it depends on
 * the constructor having created them first.
 */
using Indiefreaks.AceOnSteroids.UI;
using GTAttack.GUI;
using GTAttack.Sessions;
using GTAttack.Logic;
using GTAttack.Core;
using Microsoft.Xna.Framework.Content;

namespace HDRExample.UI.Menus
{
   public class ContinueCupMenu : Screen
   {
       public MenuButton continuebutton;
       public MenuButton restartbutton;


        /// <summary>
        /// Input comes from the player identified as LogicalPlayerIndex.One, so only that player's
        /// input reaches this menu.
        /// </summary>
        public ContinueCupMenu() : base(true, true, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
        {
            continuebutton = new MenuButton("CONTINUE", true);
            // Content is loaded here, before LoadContent positions the button and centers its
            // text.
            continuebutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);

            restartbutton = new MenuButton("RESTART", true);
            restartbutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);

            Add(continuebutton);
            Add(restartbutton);
       
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // Both buttons share X = 105, and restart sits 48 units below continue (153 - 105),
            // stacking them vertically.
            continuebutton.X = 105;
            continuebutton.Y = 105;
            continuebutton.CenterTextOnBackground(); ;

            restartbutton.X = 105;
            restartbutton.Y = 153;
            restartbutton.CenterTextOnBackground();
        }

    }
}

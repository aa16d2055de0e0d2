/*
 * Builds a menu screen holding one START button, driven by the input of the player identified as
 * logical player one. The constructor creates the button, loads its content and adds it to the
 * screen; LoadContent must run afterwards to place the button and centre its label.
 */
using GTAttack.GUI;
using Microsoft.Xna.Framework.Content;
using GTAttack.Core;

using GTAttack.Sessions;

using Microsoft.Xna.Framework;
using GTAttack.Logic;
using GTAttack.Input;

using Indiefreaks.AceOnSteroids.UI;

namespace HDRExample.UI.Menus
{
    public class SelectCupMenu : Screen
    {
        public MenuButton startbutton;

        #region Constructor

        public SelectCupMenu()
            : base(true, true, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
        {
            this.startbutton = new MenuButton("START", true);
            // HDRGame.Use1 picks which of the two content managers supplies the button's assets.
            this.startbutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            this.Add(startbutton);
        }
        #endregion

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            this.startbutton.X = 105;
            this.startbutton.Y = 105;
            this.startbutton.CenterTextOnBackground();
        }
    }
}

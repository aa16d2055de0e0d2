/*
 * Builds a screen whose only content is two button hints at the bottom: a scaled B-button image
 * with a red "BACK" label and a scaled A-button image with a green "NEXT" label. The constructor
 * loads, places and adds all four elements.
 */
using Microsoft.Xna.Framework;
using GTAttack.GUI;
using GTAttack.Logic;
using GTAttack.Sessions;

namespace HDRExample.UI.Menus
{
    public class InstructionsMenu : Screen
    {

        private GTAttack.GUI.Image BButton;
        private GTAttack.GUI.Label BLabel;

        private GTAttack.GUI.Image AButton;
        private GTAttack.GUI.Label ALabel;

        /// <summary>
        /// Input comes from the player identified as logical player one, so that player must
        /// already be identified in the session manager when this screen is built.
        /// </summary>
        public InstructionsMenu()
            : base(true, true, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
        {


            BButton = new GTAttack.GUI.Image("Images/ButtonB");
            BButton.Scale = new Vector2(0.6f);
            BButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            BButton.X = 105;
            BButton.Y = 580 ;

            BLabel = new GTAttack.GUI.Label("Fonts/RaceText", "BACK");
            BLabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            // Each label sits 7 units past its button's right edge and 14 below its top. For B
            // that is 7 + 105 + Width, and Width is read only after the image's scale and content
            // are set.
            BLabel.X = 7 + BButton.X + BButton.Width;
            BLabel.Y = 14 + BButton.Y;
            BLabel.TextColor = Color.Red;

            AButton = new GTAttack.GUI.Image("Images/ButtonA");
            AButton.Scale = new Vector2(0.6f);
            AButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            AButton.X = 500;
            AButton.Y = 580 ;

            ALabel = new GTAttack.GUI.Label("Fonts/RaceText", "NEXT");
            ALabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            ALabel.X = 7 + AButton.X + AButton.Width;
            ALabel.Y = 14 + AButton.Y;
            ALabel.TextColor = Color.Green;


            Add(BButton);
            Add(BLabel);

            Add(AButton);
            Add(ALabel);




        }

    }
}

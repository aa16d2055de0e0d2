/*
 * Builds a race selection screen driven by logical player one's input, with three menu buttons for
 * race type, lap count and track, plus a B-button "BACK" hint. Every control loads its content
 * from HDRGame.CManager1 when HDRGame.Use1 is true, otherwise from CManager2. The constructor
 * creates, loads and adds the controls. LoadContent then stacks the three buttons in a centred
 * column.
 */
using Microsoft.Xna.Framework;
using Indiefreaks.AceOnSteroids.UI;
using GTAttack.GUI;
using Microsoft.Xna.Framework.Graphics;
using GTAttack.Logic;
using GTAttack.Sessions;
using HDRExample.Screens;

namespace HDRExample.UI.Menus
{
    public class RaceSelectMenu : GTAttack.GUI.Screen
    {
        public MenuButton racetypebutton; 
        public MenuButton lapspointsbutton; 
        public MenuButton trackbutton; 

        Image BButton;
        Label BLabel;

        public RaceSelectMenu()
            : base(true, true, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
        {
            racetypebutton = new MenuButton("BATTLE", false);
            racetypebutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            
            lapspointsbutton = new MenuButton("LAPS 5", false);
            lapspointsbutton.LoadContent(null, (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2));

            // The first entry of SelectTrackGameState.tracknames is the starting label, so that
            // list must not be empty.
            trackbutton = new MenuButton(SelectTrackGameState.tracknames[0], false);
            trackbutton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);

            Add(racetypebutton);
            Add(lapspointsbutton);
            Add(trackbutton);


            BButton = new Image("Images/ButtonB");
            BButton.Scale = new Vector2(.6f);
            BButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            BButton.X = 105;
            BButton.Y = 580;

            BLabel = new Label("Fonts/RaceText", "BACK");
            BLabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            // The label sits 7 units right of the icon's right edge and 14 units lower; with X =
            // 105 it starts at 112 + the icon's width, at Y = 594.
            BLabel.X = 7 + BButton.X + BButton.Width;
            BLabel.Y = 14 + BButton.Y;
            BLabel.TextColor = Color.Red;
   

            Add(BButton);
            Add(BLabel);
        }

        public void LoadContent()
        {
            // Subtracting half the background width centres the button on x = 640; a 400-wide
            // background gives X = 440.
            racetypebutton.X = 640 - (racetypebutton.Selected.BackgroundTexture.Width / 2);
            racetypebutton.Y = 250;
            racetypebutton.CenterTextOnBackground();

            lapspointsbutton.X = 640 - (lapspointsbutton.Selected.BackgroundTexture.Width / 2);
            // Rows are 48 units apart: 250, 298, 346.
            lapspointsbutton.Y = 298;
            lapspointsbutton.CenterTextOnBackground();

            trackbutton.X = 640 - (trackbutton.Selected.BackgroundTexture.Width / 2);
            trackbutton.Y = 346;
            trackbutton.CenterTextOnBackground();
        }
    }
}

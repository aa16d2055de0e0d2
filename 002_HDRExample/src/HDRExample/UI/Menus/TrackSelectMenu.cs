/*
 * Builds a screen with a laps button, a track button, a "SELECT CAR" button and a red "BACK" hint
 * beside a B-button image, all created in LoadContent rather than in the constructor. The
 * constructor only hands player one's input to the base Screen. LoadContent picks the laps text
 * from HDRGame.raceStyle, loads each element through CManager1 or CManager2 depending on
 * HDRGame.Use1, adds it to the screen, then places it.
 */
using GTAttack.GUI;
using GTAttack.Input;
using GTAttack.Sessions;
using Indiefreaks.AceOnSteroids;
using Indiefreaks.AceOnSteroids.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HDRExample.UI.Menus
{
    class TrackSelectMenu : Screen
    {
        public MenuButton LapsButton;
        public MenuButton TrackSelectButton;
        public MenuButton Next;
        private Image BButton;
        private Label BLabel;

        public TrackSelectMenu() : base(true, true, SessionManager.GetIdentifiedPlayer(GTAttack.Logic.LogicalPlayerIndex.One).Input)
        {

        }

        public void LoadContent()
        {
            // Any race style other than Elimination or Poker keeps the default of three laps.
            string lapsText = "3";
            switch (HDRGame.raceStyle)
            {
                case RaceStyle.Elimination:
                    lapsText = "5";
                    break;
                case RaceStyle.Poker:
                    lapsText = "20";
                    break;
                
            }
            LapsButton = new MenuButton(lapsText, false);
            LapsButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            Add(LapsButton);
            // The track button starts by showing the first name in tracknames.
            TrackSelectButton = new MenuButton(HDRExample.Screens.SelectTrackGameState.tracknames[0], false);
            TrackSelectButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            Add(TrackSelectButton);
            Next = new MenuButton("SELECT CAR", true);
            Next.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            Add(Next);
            // Each button is centred on x = 640; for example, a 400-pixel-wide background gives X
            // = 640 - 200 = 440.
            LapsButton.X = 640 - LapsButton.Selected.BackgroundTexture.Width / 2;
            LapsButton.Y = 150;
            LapsButton.CenterTextOnBackground();
            TrackSelectButton.X = 640 - TrackSelectButton.Selected.BackgroundTexture.Width / 2;
            TrackSelectButton.Y = 200;
            TrackSelectButton.CenterTextOnBackground();
            Next.X = 640 - Next.Selected.BackgroundTexture.Width / 2;
            Next.Y = 600;
            Next.CenterTextOnBackground();

            BButton = new Image("Images/ButtonB");
            BButton.Scale = new Vector2(.6f, .6f);
            BButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            BButton.X = 105;
            BButton.Y = 580;

            BLabel = new Label("Fonts/RaceText", "BACK");
            BLabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            // The label sits 7 pixels right of the image's right edge and 14 pixels below its top,
            // so it follows the image if the image moves or is rescaled.
            BLabel.X = 7 + BButton.X + BButton.Width;
            BLabel.Y = 14 + BButton.Y;
            BLabel.TextColor = Color.Red;

            Add(BButton);
            Add(BLabel);
        }
    }
}

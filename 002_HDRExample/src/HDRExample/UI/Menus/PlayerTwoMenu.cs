/*
 * Builds a static prompt screen with a centered "PLAYER TWO PRESS START" message and a B-button
 * BACK hint. All three widgets load their content from whichever content manager HDRGame.Use1
 * selects.
 */
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Sessions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GTAttack.Logic;
using HDRExample.LiveSessions.Live;
using HDRExample.UI;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using HDRExample.Vehicle;

namespace HDRExample.UI.Menus
{
    public class PlayerTwoMenu : Screen
    {
		public Label message;

		public Image BButton;
		public Label BLabel;

		/// <summary>
		/// The screen takes its input from the identified player one, not player two.
		/// </summary>
		public PlayerTwoMenu() : base(true, false, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
		{
				BButton = new Image("Images/ButtonB");
				BButton.Scale = new Vector2(0.6f);
				BButton.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
				BButton.X = 105;
				BButton.Y = 580;

				BLabel = new Label("Fonts/RaceText", "BACK");
				BLabel.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
				BLabel.X = 7 + BButton.X + BButton.Width;
				BLabel.Y = 14 + BButton.Y;
				BLabel.TextColor = Color.Red;

			message = new Label("Fonts/RaceText", "PLAYER TWO PRESS START");
			message.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
			// Centers the text on x = 640 by subtracting half its measured width, so a string 400
			// pixels wide starts at x = 440.
			message.X = 640 - (int)message.Font.MeasureString("PLAYER TWO PRESS START").X / 2;
			message.Y = 360;
			Add(message);
			Add(BButton);
			Add(BLabel);
		}
	}
}

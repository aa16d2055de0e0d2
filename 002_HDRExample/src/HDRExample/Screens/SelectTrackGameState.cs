/*
 * Runs the track-selection screen, which builds a TrackSelectMenu and wires its left/right inputs
 * to handlers that cycle a track index and a laps or points counter. Four track images, a font and
 * a background are loaded from whichever of HDRGame's two content managers Use1 selects, and Draw
 * paints them each frame. The screen can be left three ways: B goes back to the main menu, Next
 * goes on to car selection, and a player-one sign-out also leaves it. The choiceselected flag lets
 * only one of the first two start, and both defer their teardown to a timer after a fade, skipping
 * it if a sign-out has already torn the screen down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Input;
using GTAttack.Logic;
using GTAttack.Sessions;
using SynapseGaming.LightingSystem.Core;

using System;
using Indiefreaks.AceOnSteroids;

namespace HDRExample.Screens
{
	public class SelectTrackGameState : GameState
	{

		#region Fields

		/// <summary>
		/// Counters are zero-based; every display and stored value adds 1. The constructor
		/// overwrites this default depending on the race style.
		/// </summary>
		int pts = 5;
		int laps = 2;
		readonly Texture2D[] trackimages;
		/// <summary>
		/// Static and filled only by InitializeStrings, which must run before any track change or
		/// the handlers index a null array.
		/// </summary>
		public static string[] tracknames;
		SpriteBatch spritebatch;
		SpriteFont font;
		Texture2D background;
		bool playersignedin = true;
		int track;

		UI.Menus.TrackSelectMenu menu;

		public static void InitializeStrings()
		{
			tracknames = new string[4];
			tracknames[0] = "City 1";
			tracknames[1] = "City 2";
			tracknames[2] = "City 3";
			tracknames[3] = "City 4";
		}
		#endregion

		/// <summary>
		/// The constructor subscribes to PlayerLogoff, and each of the three exit paths
		/// unsubscribes again so the handler does not fire after the screen is gone.
		/// </summary>
		public SelectTrackGameState() : base("SelectTrack", Application.Instance, 1280, 720, DetailPreference.Medium, DetailPreference.Medium)
		{
			// Elimination starts at 4 (shown as 5). Other styles start at 19 (shown as 20), which
			// lands on the step-of-20 cycle the non-Battle handlers use.
			pts = HDRGame.raceStyle == RaceStyle.Elimination ? 4 : 19;
			HDRGame.useSplitScreen = false;
			trackimages = new Texture2D[4];
			spritebatch = new SpriteBatch(Application.GraphicsDevice);
			Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff += PlayerLogOff;
		}

		public override void Initialize()
		{
		}

		public override void Load()
		{
			for (int i = 0; i < 4; i++)
			{
				// Assets are named track1 to track4, so index i maps to name i + 1.
				trackimages[i] = (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<Texture2D>("Images/track" + (i + 1));
			}
			font = (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<SpriteFont>("Fonts/GuiFont");
			menu = new UI.Menus.TrackSelectMenu();
			menu.LoadContent();
			// These handlers are removed again in OnNextClicked so that the selection is frozen
			// once Next is pressed.
			menu.LapsButton.InputRight += OnLapCountIncrease;
			menu.LapsButton.InputLeft += OnLapCountDecrease;
			menu.Next.Clicked += OnNextClicked;
			menu.TrackSelectButton.InputRight += OnTrackIncrease;
			menu.TrackSelectButton.InputLeft += OnTrackDecrease;
			menu.SetFocus();
			SunBurn.GetManager<IGuiManager>().AddScreen(menu);

			background = (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Load<Texture2D>("Images/Background");
			base.Load();
		}

		public override void Draw(GameTime gameTime)
		{
			spritebatch.Begin();
			spritebatch.Draw(background, new Rectangle(0, 0, 1280, 720), null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1f);
			// X centres the image by its own width, although it is drawn 512 pixels wide, so the
			// result is only centred for 512-wide textures.
			spritebatch.Draw(trackimages[track], new Rectangle(640 - trackimages[track].Width / 2, 300, 512, 256), null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.5f);

			// The label reads LAPS only for Battle, matching OnLapCountIncrease, where only Battle
			// changes laps and every other style changes pts.
			spritebatch.DrawString(font, HDRGame.raceStyle == RaceStyle.Battle ? "LAPS" : "POINTS", new Vector2( menu.LapsButton.X - menu.TrackSelectButton.Selected.BackgroundTexture.Width / 2,menu.LapsButton.Y + menu.TrackSelectButton.Selected.BackgroundTexture.Height / 2 - 13), Color.Yellow);
			spritebatch.DrawString(font, "TRACK", new Vector2(menu.TrackSelectButton.X - menu.TrackSelectButton.Selected.BackgroundTexture.Width / 2, menu.TrackSelectButton.Y + menu.TrackSelectButton.Selected.BackgroundTexture.Height / 2 - 13), Color.Yellow);
			spritebatch.End();
			base.Draw( gameTime);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			if (playersignedin && SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null)
			{
				PlayerInput input = SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input;
				// Sets choiceselected immediately so that a Next click or a repeated release
				// cannot start a second exit.
				if (input.Buttons.B.IsReleased && !choiceselected)
				{
					choiceselected = true;
					Application.SunBurn.GetManager<ISessionManager>().CloseSession();
					Application.FadeOut(Color.Black);
					Timer.Create(1, false, tick =>
					{
						// A sign-out during the fade has already torn this screen down.
						if (!playersignedin)
							return;
						SunBurn.GetManager<IGuiManager>().Clear();
						Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= PlayerLogOff;
						ClearMemory();
						spritebatch.Dispose();
						spritebatch = null;
						(HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
						HDRGame.Use1 = !HDRGame.Use1;
						Application.LoadGameState(new MainMenuGameState(Application.Instance, true));
					});
				}
			}
		}
		void ClearMemory()
		{
			menu.RemoveAll();
			if (menu._renderTarget2D != null)
			{
				menu._renderTarget2D.Dispose();
				menu._renderTarget2D = null;
			}
			menu = null;
		}

		void PlayerLogOff(object sender, IdentifiedPlayerEventArgs e)
		{
			// Acts when player one is gone or the signed-out player is player one. Clearing
			// playersignedin tells any pending fade timer to do nothing.
			if (SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) == null || e.IdentifiedPlayer.LogicalPlayerIndex == LogicalPlayerIndex.One)
			{
				playersignedin = false;
				SunBurn.GetManager<IGuiManager>().Clear();
				SunBurn.ObjectManager.Unload();
				SunBurn.LightManager.Unload();
				SunBurn.Clear();
				ClearMemory();
				spritebatch.Dispose();
				spritebatch = null;
				Application.SunBurn.GetManager<ISessionManager>().CloseSession();
				Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= PlayerLogOff;
				Application.LoadGameState(new MainMenuGameState(Application.Instance, false));
			}
		}

		void OnLapCountIncrease(object sender, EventArgs e)
		{
			if (HDRGame.raceStyle == RaceStyle.Battle) {
				// Wraps 0..99, so the display runs 1 to 100 and goes from 100 back to 1.
				laps = (laps = (laps + 1) % 100);
				menu.LapsButton.Text = "" + (laps + 1);
			}else if(HDRGame.raceStyle == RaceStyle.Elimination)
			{
				pts = (pts = (pts + 1) % 10);
				menu.LapsButton.Text = "" + (pts + 1);
			}else
			{
				// Steps through 19, 39, …, 399. Then 419 % 400 gives 19 again, so the display
				// cycles 20, 40, …, 400.
				pts += 20;
				pts %= 400;
				menu.LapsButton.Text = "" + (pts + 1);
			}
		}

		void OnLapCountDecrease(object sender, EventArgs e)
		{
			if (HDRGame.raceStyle == RaceStyle.Battle) {

				if ((laps = laps - 1) < 0)
				{
					laps = 99;
				}
				menu.LapsButton.Text = "" + (laps + 1);
			} else if (HDRGame.raceStyle == RaceStyle.Elimination)
			{
				if ((pts = pts - 1) < 0)
				{
					pts = 9;
				}
				menu.LapsButton.Text = "" + (pts + 1);
			}else{
				// Mirrors the increase: 19 - 20 = -1 becomes 399 (shown as 400), and 39 becomes
				// 19.
				pts -= 20;
				if(pts < 0)
				{
					pts = 399;
				}
				menu.LapsButton.Text = "" + (pts + 1);
			}
		}

		void OnTrackIncrease(object sender, EventArgs e)
		{
			// The index wraps over the four tracks, 0 to 3.
			track = (track = (track + 1) % 4);
			menu.TrackSelectButton.Text = tracknames[track];
		}

		void OnTrackDecrease(object sender, EventArgs e)
		{
			if ((track = track - 1) < 0)
			{
				track = 3;
			}
			menu.TrackSelectButton.Text = tracknames[track];
		}

		/// <summary>
		/// A guard shared by the B-back path in Update and by OnNextClicked.
		/// </summary>
		bool choiceselected;

		void OnNextClicked(object sender, EventArgs e)
		{
			if (!choiceselected)
			{
				choiceselected = true;
				menu.LapsButton.InputRight -= OnLapCountIncrease;
				menu.LapsButton.InputLeft -= OnLapCountDecrease;
				menu.Next.Clicked -= OnNextClicked;
				menu.TrackSelectButton.InputRight -= OnTrackIncrease;
				menu.TrackSelectButton.InputLeft -= OnTrackDecrease;
				Application.FadeOut(Color.Black);
				Timer.Create(1, false, tick =>
				{
					if (!playersignedin)
						return;
					Application.SunBurn.GetManager<ISessionManager>().PlayerLogoff -= PlayerLogOff;
					SunBurn.GetManager<IGuiManager>().Clear();
					// The choices are only stored and car selection only loaded for quick-race or
					// split-screen games.
					if (HDRGame.gameType == GameType.QuickRace || HDRGame.gameType == GameType.SplitScreen)
					{
						spritebatch.Dispose();
						spritebatch = null;
						menu.RemoveAll();
						menu = null;

						// Both point modes read the same pts counter. Track stays zero-based while
						// the counters are stored one-based.
						HDRGame.EliminationPoints = pts + 1;
						HDRGame.PokerPoints = pts + 1;
						HDRGame.Laps = laps + 1;
						HDRGame.Track = track;
						(HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
						HDRGame.Use1 = !HDRGame.Use1;
						Application.LoadGameState(new CarSelectGameState(), null);
					}
				});
			}
		}

		~SelectTrackGameState()
		{

		}
	}
}

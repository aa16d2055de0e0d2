/*
 * Quick race menu offering BATTLE, ELIMINATION and POKER buttons plus a B BACK hint. Each button
 * writes the chosen race style and game type into HDRGame's static fields, which other code reads;
 * CardTriggerComponent, for example, keeps its cards only for Poker. Without split screen, a
 * choice releases the menu's controls and starts a single-player session. With split screen, the
 * main menu game state moves on to player two selection. The constructor loads every control,
 * while LoadContent positions the buttons and must run before ClearMemory nulls them.
 */
using System;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Input;
using GTAttack.Logic;
using GTAttack.Sessions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Indiefreaks.AceOnSteroids.UI.Menus
{
    public class QuickRaceMenu : Screen
    {
        
        private MenuButton topdownbutton;
        private MenuButton pokerbutton;
        private Image BButton;
        private Label BLabel;
        private MenuButton battleracebutton;
        public bool isSplitScreen = false;
       
        /// <summary>
        /// The menu reads its input from the player identified as logical player one.
        /// </summary>
        public QuickRaceMenu()
            : base(true, true, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input)
        {
            battleracebutton = new MenuButton("BATTLE", true);
            battleracebutton.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            battleracebutton.Clicked += OnBattleRaceClicked;
            topdownbutton = new MenuButton("ELIMINATION", true);
            topdownbutton.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            topdownbutton.Clicked += OnTopDownClicked;


            pokerbutton = new MenuButton("POKER", true);
            pokerbutton.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            pokerbutton.Clicked += OnPokerClicked;

            BButton = new Image("Images/ButtonB");
            // The hint image is scaled to 60 percent and placed near the lower left at (105, 580).
            BButton.Scale = new Vector2(0.6f);
            BButton.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            BButton.X = 105;
            BButton.Y = 580;
            BLabel = new Label("Fonts/RaceText","BACK");
            BLabel.LoadContent(null, HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            // The label sits 7 pixels to the right of the image and 14 pixels below its top.
            BLabel.X = 7+BButton.X + BButton.Width;
            BLabel.Y = 14 + BButton.Y;
            BLabel.TextColor = Color.Red;
            Add(BButton);
            Add(BLabel);
            
            Add(battleracebutton);
            Add(topdownbutton);
            Add(pokerbutton);
        }

        private void OnPokerClicked(object sender, EventArgs e)
        {
            if (!isSplitScreen)
            {
                // ClearMemory runs before the globals are set and the session is created; the
                // menu's buttons cannot be used afterwards.
                ClearMemory();
                HDRExample.HDRGame.gameType = GameType.QuickRace;
                HDRExample.HDRGame.raceStyle = RaceStyle.Poker;
                Application.SunBurn.GetManager<ISessionManager>().CreateSinglePlayerSession();
            }
            else
            {
                // Split screen skips ClearMemory and hands control to MainMenuGameState.
                // Application.GameState must be of that type here, or the cast throws
                // InvalidCastException.
                HDRExample.HDRGame.gameType = GameType.SplitScreen;
                HDRExample.HDRGame.raceStyle = RaceStyle.Poker;
                ((MainMenuGameState)Application.GameState).ShowPlayerTwoSelect();
            }
        }

        private void OnBattleRaceClicked(object sender, EventArgs e)
        {
            if (!isSplitScreen)
            {
                ClearMemory();
                HDRExample.HDRGame.gameType = GameType.QuickRace;
                HDRExample.HDRGame.raceStyle = RaceStyle.Battle;
                Application.SunBurn.GetManager<ISessionManager>().CreateSinglePlayerSession();
            }
            else
            {
                HDRExample.HDRGame.gameType = GameType.SplitScreen;
                HDRExample.HDRGame.raceStyle = RaceStyle.Battle;
                ((MainMenuGameState)Application.GameState).ShowPlayerTwoSelect();
            }
        }
        private void OnTopDownClicked(object sender, EventArgs e)
        {
            if (!isSplitScreen)
            {
                ClearMemory();
                HDRExample.HDRGame.gameType = GameType.QuickRace;
                HDRExample.HDRGame.raceStyle = RaceStyle.Elimination;
                Application.SunBurn.GetManager<ISessionManager>().CreateSinglePlayerSession();
            }
            else
            {
                HDRExample.HDRGame.gameType = GameType.SplitScreen;
                HDRExample.HDRGame.raceStyle = RaceStyle.Elimination;
                ((MainMenuGameState)Application.GameState).ShowPlayerTwoSelect();
            }
        }

        /// <summary>
        /// Unsubscribes the three click handlers and nulls every control field. After this call,
        /// LoadContent or another ClearMemory call would dereference null fields, so it belongs
        /// after LoadContent and runs once.
        /// </summary>
        public void ClearMemory()
        {
            battleracebutton.Clicked -= OnBattleRaceClicked;
            topdownbutton.Clicked -= OnTopDownClicked;
            pokerbutton.Clicked -= OnPokerClicked;
            battleracebutton = null;
            topdownbutton = null;
            pokerbutton = null;
            BButton = null;
            BLabel = null;
        }

        ~QuickRaceMenu()
        {
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // Buttons are centered horizontally by their selected background width and stacked 48
            // pixels apart. Example: a 720-pixel-high back buffer gives a center of 360 and Y
            // values of 288, 336 and 384.
            var centerWidth = Application.Graphics.PreferredBackBufferWidth / 2;
            var centerHeight = Application.Graphics.PreferredBackBufferHeight / 2;


            battleracebutton.X = centerWidth - battleracebutton.Selected.BackgroundTexture.Width/2;
            battleracebutton.Y = centerHeight-72;
            battleracebutton.CenterTextOnBackground();
            topdownbutton.X = centerWidth - topdownbutton.Selected.BackgroundTexture.Width / 2;
            topdownbutton.Y = centerHeight - 24;
            topdownbutton.CenterTextOnBackground();

            pokerbutton.X = centerWidth - pokerbutton.Selected.BackgroundTexture.Width/2;
            pokerbutton.Y = centerHeight + 24;
            pokerbutton.CenterTextOnBackground();
        }

        public void UnloadContent()
        {

        }
    }
}

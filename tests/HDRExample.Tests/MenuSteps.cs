using System;
using System.IO;
using GTAttack.Core;
using HDRExample.Screens;
using HDRExample.Vehicle;
using Indiefreaks.AceOnSteroids.Layers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace HDRExample.Tests
{
    /// <summary>
    /// Steps through the menus with player one's pad, the way a player does.
    /// </summary>
    internal static class MenuSteps
    {
        /// <summary> Moves the focus down (it wraps) to the button with that text and presses A. </summary>
        public static void Choose(this GameHarness game, string text)
        {
            for (int i = 0; i < 10 && game.FocusedText != text; i++)
                game.Press(GameHarness.DpadDown);
            Assert.Equal(text, game.FocusedText);
            game.Press(GameHarness.A);
        }

        /// <summary> Waits until a visible label or button shows the text, not hidden under a black fade. </summary>
        public static void WaitForText(this GameHarness game, string text, double seconds = 10)
        {
            game.WaitUntil(() => game.VisibleTexts().Contains(text) && GameHarness.Field<float>(Application.Instance, "_fadeAlpha") < 1f,
                seconds, "\"" + text + "\" shown");
        }

        /// <summary> B on a screen that leaves for the main menu; waits for its root. </summary>
        public static void BackToMenu(this GameHarness game)
        {
            game.Press(GameHarness.B);
            game.ToMainMenu();
            game.WaitForText("QUICK RACE");
        }

        /// <summary> From the root of the main menu: QUICK RACE (or SPLITSCREEN) and a race style. </summary>
        public static void ChooseStyle(this GameHarness game, string mode, string style)
        {
            game.Choose(mode);
            game.WaitForText(style);
            game.Choose(style);
        }

        /// <summary> The main menu state's layer of menus. </summary>
        public static MainMenuLayer MenuLayer(this GameHarness game)
        {
            return game.Get(() => GameHarness.Field<MainMenuLayer>(Application.GameState, "_mainMenuLayer"));
        }

        public static RaceManager Races(this GameHarness game)
        {
            return game.Get(() => Application.SunBurn.GetManager<RaceManager>(true));
        }

        /// <summary>
        /// Puts the career back as a fresh run has it: no cup won, none in progress, no points,
        /// and (unless told otherwise) no save file.
        /// </summary>
        public static void ForgetCareer(this GameHarness game, bool deleteSave = true)
        {
            RaceManager races = game.Races();
            game.Do(() =>
            {
                races.FarthestCup = Cups.BattleCup;
                races.ContinueCup = Cups.Count;
                races.ContinueTrack = 0;
                Array.Clear(races.SavedPoints, 0, races.SavedPoints.Length);
            });
            if (deleteSave && Directory.Exists(game.DataFolder))
                foreach (string file in Directory.GetFiles(game.DataFolder, "*", SearchOption.AllDirectories))
                    File.Delete(file);
        }

        /// <summary> Signs player one in again with that gamertag, unless a test left them signed in. </summary>
        public static void SignInAgain(this GameHarness game, string gamertag)
        {
            game.Do(() =>
            {
                if (SignedInGamer.SignedInGamers[PlayerIndex.One] == null)
                    SignedInGamer.SignIn(PlayerIndex.One, gamertag);
            });
        }

        /// <summary> A non-public field of the active game state. </summary>
        public static T StateField<T>(this GameHarness game, string name)
        {
            return game.Get(() => GameHarness.Field<T>(Application.GameState, name));
        }
    }
}

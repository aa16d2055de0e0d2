using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GTAttack.Sessions;
using HDRExample.Screens;
using HDRExample.Vehicle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace HDRExample.Tests
{
    /// <summary>
    /// Career cups on the RaceScene loop. A race is loaded through the menus and ended the way a
    /// finished race ends it: final places set, then Track1's results path.
    /// </summary>
    public partial class GameJobs
    {
        [Fact, Order(800)]
        public void J7_CareerRaceScoresTheStandingsSavesThemAndGoesOnToTheNextTrack()
        {
            RaceManager races = EnterCareer();
            _game.WaitForText("START");
            _game.Press(GameHarness.A);
            FinishCareerRace(1, 4, 3, 2);

            // 10/6/2/0 by place, ranked on points; the cup goes on at track 2.
            string player = _game.Get(() => races.getCompetitor(3).DriverName);
            Assert.Equal(new[] { "G Stranelli 10", player + " 6", "S Danovic 2", "J Hunter 0" }, Standings(races));
            Assert.False(_game.Get(() => races.IsCupFinished));
            Assert.Equal(1, HDRGame.Track);
            Assert.Equal(new[] { 0, 0, 1, 10, 0, 2, 6 }, SavedCareer());

            // A goes on to the next track's car select; B, B back to the main menu.
            _game.Press(GameHarness.A);
            _game.WaitForState("CarSelectGameState");
            _game.Frames(10);
            _game.Press(GameHarness.B);
            _game.WaitForState("CupSelectGameState");
            _game.WaitForText("CONTINUE");
            _game.Frames(10);
            _game.Press(GameHarness.B);
            _game.ToMainMenu();
            _game.ForgetCareer();
        }

        [Fact, Order(810)]
        public void J7_LeadingOnPointsAfterTheLastTrackOfTheFarthestCupUnlocksTheNextCup()
        {
            // A saved Battle Cup at its last track, the player 2 points behind.
            RaceManager races = _game.Races();
            FieldInfo track4 = typeof(SceneFactory).GetField("track4", BindingFlags.NonPublic | BindingFlags.Static);
            _game.Do(() =>
            {
                RaceScene.Install();
                track4.SetValue(null, SceneFactory.Track1Instance());
                races.ContinueCup = Cups.BattleCup;
                races.ContinueTrack = 3;
                new[] { 26, 0, 0, 24 }.CopyTo(races.SavedPoints, 0);
            });
            EnterCareer();
            _game.WaitForText("CONTINUE");
            _game.Press(GameHarness.A);
            FinishCareerRace(2, 3, 4, 1);

            string player = _game.Get(() => races.getCompetitor(3).DriverName);
            Assert.Equal(new[] { player + " 34", "G Stranelli 32", "J Hunter 2", "S Danovic 0" }, Standings(races));
            Assert.True(_game.Get(() => races.IsCupFinished));
            Assert.Equal(Cups.BattleCupExtreme, _game.Get(() => races.FarthestCup));
            Assert.Equal(new[] { 1, (int)Cups.Count, 0 }, SavedCareer().Take(3));

            // The cup is over: A returns to the main menu.
            _game.Press(GameHarness.A);
            _game.ToMainMenu();
            _game.Do(() => track4.SetValue(null, null));
            _game.ForgetCareer();
        }

        [Fact, Order(820)]
        public void J7_SigningOutOnTheStandingsLeavesNoScreenWaitingForTheNextSession()
        {
            EnterCareer();
            string gamertag = _game.Get(() => SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag);
            _game.WaitForText("START");
            _game.Press(GameHarness.A);
            FinishCareerRace(1, 2, 3, 4);
            try
            {
                _game.Do(() => SignedInGamer.SignOut(PlayerIndex.One));
                _game.WaitForState("MainMenuGameState");
                _game.WaitForText("PRESS START");
                // The standings would otherwise take the next session created from the menu.
                ISessionManager sessions = _game.Get(() => GTAttack.Core.Application.SunBurn.GetManager<ISessionManager>(true));
                EventHandler created = _game.Get(() => GameHarness.Field<EventHandler>(sessions, "SessionCreated"));
                Assert.DoesNotContain(created?.GetInvocationList() ?? new Delegate[0], d => d.Target is StandingsGameState);
            }
            finally
            {
                _game.SignInAgain(gamertag);
            }
            _game.ToMainMenu();
            _game.ForgetCareer();
        }

        /// <summary> CAREER from the main menu, with the full game for that click only. </summary>
        private RaceManager EnterCareer()
        {
            _game.ToMainMenu();
            _game.Do(RaceScene.Install);
            Guide.SimulateTrialMode = false;
            try
            {
                _game.Choose("CAREER");
                _game.WaitForState("CupSelectGameState");
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
            return _game.Races();
        }

        /// <summary>
        /// From car select: A on the first car, the race loads, the competitors (G Stranelli, J Hunter,
        /// S Danovic, the player) finish in these places, results, then A to the standings.
        /// </summary>
        private void FinishCareerRace(params int[] places)
        {
            RaceManager races = _game.Races();
            _game.WaitForState("CarSelectGameState");
            _game.Frames(10);
            _game.Press(GameHarness.A);
            _game.WaitForState("Track1");
            _game.WaitUntil(() => Track1.Instance != null && Track1.Instance.sessionstarted, 20, "the race to load");
            _game.Do(() =>
            {
                for (int i = 0; i < 4; i++)
                    races.getCompetitor(i).FinalPosition = places[i];
                Track1.Instance.OnRaceResults();
            });
            _game.WaitForState("RaceResultsGameState");
            _game.Frames(10);
            _game.Press(GameHarness.A);
            _game.WaitForState("StandingsGameState");
        }

        /// <summary> The standings rows, "name points" from first to fourth on points. </summary>
        private string[] Standings(RaceManager races)
        {
            return _game.Get(() => new[] { races.FirstPoints, races.SecondPoints, races.ThirdPoints, races.FourthPoints }
                .Select(c => c.DriverName + " " + c.Points).ToArray());
        }

        /// <summary> The save file's numbers: farthest cup, cup in progress, its track, four points. </summary>
        private int[] SavedCareer()
        {
            string file = Directory.GetFiles(_game.DataFolder, "Career.sav", SearchOption.AllDirectories).Single();
            using (var reader = new BinaryReader(File.OpenRead(file)))
                return Enumerable.Range(0, 7).Select(i => reader.ReadInt32()).ToArray();
        }
    }
}

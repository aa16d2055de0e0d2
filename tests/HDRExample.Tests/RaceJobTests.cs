/*
 * Drives quick races on the RaceScene loop through the real menus and checks what the race code
 * does with them: the countdown and laps, places by distance, gates that move, the battle,
 * elimination and poker endings, the pause menu and a weapon. Each test starts with StartRace,
 * which picks the style, steps the laps or points button, takes the first car and waits for Track1
 * to load. It then reads TrackManager and the player's competitor, and ends through LeaveRace or
 * the results screen. All reads and writes of game objects go through _game.Get and _game.Do, and
 * the Order values 400 to 450 set the run order within the shared GameJobs class.
 */
using System;
using System.Linq;
using GTAttack.Core;
using HDRExample.Screens;
using HDRExample.Vehicle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using SynapseGaming.LightingSystem.Rendering;
using Xunit;

namespace HDRExample.Tests
{
    /// <summary>
    /// Races on the RaceScene loop, started through the menus and driven with player one's pad.
    /// Where driving there would take long, a test moves a car by setting its World; the rules
    /// that follow are the game's own.
    /// </summary>
    public partial class GameJobs
    {
        [Fact, Order(400)]
        public void J10_CountdownThenRacingLapsAndPositionsByDistance()
        {
            // StartRace hands back the song that was active at the menu, before any race music
            // starts, so the switch to a race song can be checked.
            Song menuSong = StartRace("BATTLE");
            TrackManager track = _game.Get(() => Application.SunBurn.GetManager<TrackManager>());
            GI_RaceTrackManager_Competitor player = _game.Get(() => track.PlayerCompetitor);
            ISceneEntity car = _game.Get(() => player.Controller.ParentObject);

            // J20: the menu song made way for one of the race songs.
            Assert.Same(_game.Game.MainMenuSong, menuSong);
            _game.WaitUntil(() => MediaPlayer.Queue.ActiveSong != menuSong, 5, "the race song");
            Assert.StartsWith("Song", _game.Get(() => MediaPlayer.Queue.ActiveSong.Name));
            Assert.Equal(MediaState.Playing, _game.Get(() => MediaPlayer.State));

            // The throttle does nothing until the 5 s countdown is over.
            Assert.Equal(RaceTrackManager_RaceStatus.GetReady, _game.Get(() => track.GetRaceStatus()));
            // The grid position is taken during GetReady, while the throttle is held full, to show
            // that the car has not moved by the time Racing begins.
            Vector3 grid = _game.Get(() => car.World.Translation);
            _game.Axis(GameHarness.RightTrigger, short.MaxValue);
            _game.WaitUntil(() => track.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing, 10, "Racing");
            // The ready timer reads between 5 and 5.2 when Racing is first seen, which is the 5 s
            // countdown plus up to a little over one frame of slack.
            Assert.InRange(_game.Get(() => track.GetReadyTimer), 5f, 5.2f);
            Assert.True(Vector3.Distance(grid, _game.Get(() => car.World.Translation)) < 0.5f);
            _game.WaitUntil(() => car.World.Translation.Z < grid.Z - 5, 3, "the car to drive off");
            // The throttle is released so that the car does not drive away from the spots the test
            // sets by hand from here on.
            _game.Axis(GameHarness.RightTrigger, 0);

            // Over interface 0 counts a lap, back over it takes the lap away.
            _game.Do(() => car.World = RaceScene.Along(0, 5));
            _game.WaitUntil(() => player.CurrentLap == 1, 2, "lap 1");
            // Along(0, -60) puts the car back behind interface 0, which undoes lap 1 and drops it
            // to 4th of the four racers.
            _game.Do(() => car.World = RaceScene.Along(0, -60));
            _game.WaitUntil(() => player.CurrentLap == 0, 2, "lap 0 again");
            _game.WaitUntil(() => player.CurrentPosition == 4, 2, "last place behind the line");

            // Places follow the distance round the loop.
            _game.Do(() => car.World = RaceScene.Along(0, 5));
            // These frames let the crossing of interface 0 register, giving lap 1, before the car
            // jumps on to interface 2.
            _game.Frames(3);
            _game.Do(() => car.World = RaceScene.Along(2, 5));
            _game.WaitUntil(() => player.CurrentPosition == 1, 2, "first place");
            Assert.Equal(1, _game.Get(() => player.CurrentLap));
            // The HUD text lives in Track1's private Position field and shows place over the field
            // of four.
            _game.WaitUntil(() => GameHarness.Field<string>(Track1.Instance, "Position") == "POSITION 1/4", 2, "the HUD position");

            // A gate moved during the race takes its racing line with it, and back again.
            TrackInterface gate = _game.Get(() => track.GetInterface(4));
            // The node's position is recorded before the gate moves, so both passes can be
            // compared with it.
            Vector3 node = _game.Get(() => gate.nodes[1].Position);
            foreach (float shift in new[] { 20f, -20f })
            {
                // The first pass moves the gate +20 in Z and expects the node at node + (0, 0,
                // 20). The second pass moves it -20, which cancels the first, so the node must be
                // back at its recorded spot.
                _game.Do(() => gate.Owner.World *= Matrix.CreateTranslation(0, 0, shift));
                _game.Frames(2);
                Vector3 expected = shift > 0 ? node + new Vector3(0, 0, shift) : node;
                Assert.True(Vector3.Distance(expected, _game.Get(() => gate.nodes[1].Position)) < 0.01f, "node at " + gate.nodes[1].Position);
            }
            LeaveRace();
        }

        [Fact, Order(410)]
        public void J10a_J13_BattleEndsWhenThePlayerFinishesTheLapsAndResultsListTheOrder()
        {
            // Two presses left on the laps button leave a single lap, as the next check confirms.
            StartRace("BATTLE", -2);
            TrackManager track = _game.Get(() => Application.SunBurn.GetManager<TrackManager>());
            GI_RaceTrackManager_Competitor player = _game.Get(() => track.PlayerCompetitor);
            ISceneEntity car = _game.Get(() => player.Controller.ParentObject);
            Assert.Equal(1, _game.Get(() => track.GetTotalLaps()));
            _game.WaitUntil(() => track.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing, 10, "Racing");

            // Round the loop gate by gate: the first crossing of interface 0 starts lap 1, the
            // second one finishes the single lap.
            for (int gate = 0; gate <= RaceScene.Interfaces; gate++)
            {
                // The loop runs from 0 to Interfaces inclusive, so the final pass wraps to
                // interface 0 and crosses it a second time. The wait also accepts Finished,
                // because on that last crossing the next interface is never reported.
                _game.Do(() => car.World = RaceScene.Along(gate % RaceScene.Interfaces, 5));
                _game.WaitUntil(() => player.Controller.CurrentInterfaceNum == (gate + 1) % RaceScene.Interfaces
                    || track.GetRaceStatus() == RaceTrackManager_RaceStatus.Finished, 2, "gate " + gate);
            }
            Assert.Equal(RaceTrackManager_RaceStatus.Finished, _game.Get(() => track.GetRaceStatus()));
            // Once the race has finished, Competitors is ordered by final place with the player
            // first. The names read here must then match the order on the results screen.
            Assert.Equal(new[] { 1, 2, 3, 4 }, _game.Get(() => track.Competitors.Select(c => c.FinalPosition).ToArray()));
            Assert.Same(player, _game.Get(() => track.Competitors[0]));
            string[] order = _game.Get(() => track.Competitors.Select(c => c.DriverName).ToArray());

            // Five seconds later the results: "1 - name" to "4 - name" by final position.
            _game.WaitForState("RaceResultsGameState", 10);
            RaceManager races = _game.Races();
            Assert.Equal(order, _game.Get(() => new[] { races.First, races.Second, races.Third, races.Fourth }.Select(c => c.DriverName).ToArray()));
            Assert.Equal("Trophy Music", _game.Get(() => MediaPlayer.Queue.ActiveSong.Name));
            _game.Frames(40);
            _game.Press(GameHarness.A);
            _game.WaitForState("MainMenuGameState");
            _game.WaitForText("QUICK RACE");
        }

        [Fact, Order(420)]
        public void J10b_EliminationRetiresCarsOutOfViewRestartsTheRoundAndEndsAtTheTarget()
        {
            // Three presses left set the elimination target to 2 points.
            StartRace("ELIMINATION", -3);
            TrackManager track = _game.Get(() => Application.SunBurn.GetManager<TrackManager>());
            GI_RaceTrackManager_Competitor player = _game.Get(() => track.PlayerCompetitor);
            GI_RaceTrackManager_Competitor[] others = _game.Get(() => track.Competitors.Where(c => c != player).ToArray());
            Assert.Equal(2, HDRGame.EliminationPoints);
            // Each StartingGrid entity is offset by (0, .13, 4.75) in its own frame. The slots are
            // sorted by X, then Z, so that they pair up with the cars sorted the same way after a
            // restart.
            Vector3[] grid = _game.Get(() => SceneFactory.Track1Instance().EntityGroups.Single(g => g.Name == "StartingGrid").Entities
                .Select(e => (e.World * Matrix.CreateTranslation(0, .13f, 4.75f)).Translation).OrderBy(v => v.X).ThenBy(v => v.Z).ToArray());

            for (int round = 1; round <= 2; round++)
            {
                _game.WaitUntil(() => track.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing, 10, "Racing");
                // The player takes the lead; a car sent far behind leaves the overhead view.
                _game.Do(() => player.Controller.ParentObject.World = RaceScene.Along(0, 20));
                _game.Frames(10);
                // A Z of 900 puts the car far outside the overhead view, which is the condition
                // that retires it.
                _game.Do(() => others[0].Controller.ParentObject.World = Matrix.CreateTranslation(0, 0, 900));
                _game.WaitUntil(() => others[0].Retired, 2, "the car out of view to retire");
                Assert.False(_game.Get(() => player.Retired || others[1].Retired || others[2].Retired));
                // Points from the earlier rounds: 0 in round 1 and 1 in round 2.
                Assert.Equal(round - 1, _game.Get(() => player.EliminationPoints));

                // With one car left, the leader takes the point.
                _game.Do(() => Array.ForEach(others, c => c.Controller.ParentObject.World = Matrix.CreateTranslation(0, 0, 900)));
                _game.WaitUntil(() => player.EliminationPoints == round, 2, "the point");
                Assert.All(others, c => Assert.Equal(0, c.EliminationPoints));
                // After round 1 the player has 1 point, below the target of 2, so the round
                // restarts from the grid. In round 2 the player reaches 2 points, which finishes
                // the race.
                if (round == 1)
                {
                    // Below the target, everyone starts again from the grid.
                    _game.WaitUntil(() => track.GetRaceStatus() == RaceTrackManager_RaceStatus.GetReady, 2, "the restart");
                    Assert.False(_game.Get(() => track.Competitors.Any(c => c.Retired)));
                    // X is rounded before sorting so that small drift on the grid cannot swap the
                    // slot order used for pairing.
                    Vector3[] cars = _game.Get(() => track.Competitors.Select(c => c.Controller.ParentObject.World.Translation)
                        .OrderBy(v => Math.Round(v.X)).ThenBy(v => v.Z).ToArray());
                    for (int i = 0; i < 4; i++)
                        Assert.True(Vector3.Distance(grid[i], cars[i]) < 0.5f, grid[i] + " " + cars[i]);
                }
            }
            Assert.Equal(RaceTrackManager_RaceStatus.Finished, _game.Get(() => track.GetRaceStatus()));
            Assert.Equal(1, _game.Get(() => player.FinalPosition));
            _game.WaitForState("RaceResultsGameState", 10);
            _game.Frames(40);
            _game.Press(GameHarness.A);
            _game.ToMainMenu();
        }

        [Fact, Order(430)]
        public void J10c_PokerCardsGoToTheirSetXScoresOncePerCardAndTheTargetEndsTheRace()
        {
            // One press right sets the poker target to 40.
            StartRace("POKER", 1);
            Assert.Equal(40, HDRGame.PokerPoints);
            TrackManager track = _game.Get(() => Application.SunBurn.GetManager<TrackManager>());
            GI_RaceTrackManager_Competitor player = _game.Get(() => track.PlayerCompetitor);
            ISceneEntity car = _game.Get(() => player.Controller.ParentObject);
            PlayerCardComponent hand = _game.Get(() => car.Components.GetComponent<PlayerCardComponent>());
            // Index [0][0] is the first card trigger of set 0 and [1][0] the first of set 1; the
            // hand collects the sets in order.
            CardTriggerComponent set0 = _game.Get(() => CardTriggerComponent.CardTriggers[0][0]);
            CardTriggerComponent set1 = _game.Get(() => CardTriggerComponent.CardTriggers[1][0]);
            int[] aces = { 5, 0, 13, 26, 39 };

            // During the countdown: four aces in slots 1-4; a set 1 card is not for a car on set 0.
            _game.Do(() => aces.CopyTo(hand.Cards, 0));
            // While the hand is still on set 0, driving onto a set 1 card takes nothing:
            // CurrentSet stays 0 and the trigger stays enabled.
            _game.Do(() => car.World = Matrix.CreateTranslation(RaceScene.CardSet1));
            _game.Frames(5);
            Assert.Equal(0, _game.Get(() => hand.CurrentSet));
            Assert.False(_game.Get(() => set1.disable));
            _game.Do(() => car.World = Matrix.CreateTranslation(RaceScene.CardSet0));
            // Taking the set 0 card moves the hand on to set 1 and disables that trigger. It also
            // writes the trigger's card number into slot 0, over the first value that was copied
            // in.
            _game.WaitUntil(() => hand.CurrentSet == 1, 2, "the set 0 card");
            Assert.True(_game.Get(() => set0.disable));
            Assert.Equal(_game.Get(() => set0.cardnumber), _game.Get(() => hand.Cards[0]));

            // X scores four of a kind once (23, or 30 with a fifth ace); a second X waits for a card.
            _game.WaitUntil(() => track.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing, 10, "Racing");
            _game.Press(GameHarness.X);
            int first = _game.Get(() => hand.TotalScore);
            Assert.True(first == 23 || first == 30, "score " + first);
            // The player's EliminationPoints carry the same total as the hand's score.
            Assert.Equal(first, _game.Get(() => player.EliminationPoints));
            // A second X without a new card leaves the score as it was and the race running.
            _game.Press(GameHarness.X);
            Assert.Equal(first, _game.Get(() => hand.TotalScore));
            Assert.Equal(RaceTrackManager_RaceStatus.Racing, _game.Get(() => track.GetRaceStatus()));

            // The set 1 card now counts; the second score passes 40 and ends the race.
            _game.Do(() => aces.CopyTo(hand.Cards, 0));
            _game.Do(() => car.World = Matrix.CreateTranslation(RaceScene.CardSet1));
            _game.WaitUntil(() => hand.CurrentSet == 2, 2, "the set 1 card");
            _game.Press(GameHarness.X);
            // Two scores of at least 23 each come to 46 or more, which passes the target of 40 and
            // ends the race with the player first.
            Assert.True(_game.Get(() => hand.TotalScore) >= 46);
            Assert.Equal(RaceTrackManager_RaceStatus.Finished, _game.Get(() => track.GetRaceStatus()));
            Assert.Equal(1, _game.Get(() => player.FinalPosition));
            _game.WaitForState("RaceResultsGameState", 10);
            _game.Frames(40);
            _game.Press(GameHarness.A);
            _game.ToMainMenu();
        }

        [Fact, Order(440)]
        public void J12_PauseMenuContinuesRestartsTheTrackAndLeavesForTheMainMenu()
        {
            StartRace("BATTLE");
            Track1 race = _game.Get(() => Track1.Instance);
            TrackManager track = _game.Get(() => Application.SunBurn.GetManager<TrackManager>());
            BEPUPlugin.BEPUPhysicsManager physics = _game.Get(() => Application.SunBurn.GetManager<BEPUPlugin.BEPUPhysicsManager>());
            _game.WaitUntil(() => track.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing, 10, "Racing");

            _game.Press(GameHarness.Start);
            _game.WaitForText("CONTINUE");
            Assert.Contains("TRY AGAIN", _game.VisibleTexts());
            // Pausing sets three flags together: physics is suspended, the TrackManager is paused,
            // and Track1's private _paused is set. CONTINUE must clear all of them.
            Assert.True(_game.Get(() => physics.SuspendPhysics && track.RacePaused && GameHarness.Field<bool>(race, "_paused")));
            _game.Choose("CONTINUE");
            _game.WaitUntil(() => !GameHarness.Field<bool>(race, "_paused"), 3, "the race to resume");
            Assert.False(_game.Get(() => physics.SuspendPhysics || track.RacePaused));
            Assert.DoesNotContain("CONTINUE", _game.VisibleTexts());

            _game.Press(GameHarness.Start);
            _game.WaitForText("TRY AGAIN");
            _game.Choose("TRY AGAIN");
            // TRY AGAIN builds a new Track1, so the wait needs an instance other than the old one
            // that has also started its session.
            _game.WaitUntil(() => Track1.Instance != null && Track1.Instance != race && Track1.Instance.sessionstarted, 20, "the track again");
            Assert.Equal(new[] { race.track, race.laps }, _game.Get(() => new[] { Track1.Instance.track, Track1.Instance.laps }));
            // TrackManager is fetched again after the reload rather than keeping the reference
            // from before it.
            track = _game.Get(() => Application.SunBurn.GetManager<TrackManager>());
            Assert.Equal(RaceTrackManager_RaceStatus.GetReady, _game.Get(() => track.GetRaceStatus()));
            Assert.False(_game.Get(() => physics.SuspendPhysics));

            LeaveRace();
        }

        [Fact, Order(450)]
        public void Weapon_ResetLapFiredWithAPutsTheCarAheadBackOnTheFirstStretch()
        {
            StartRace("BATTLE");
            TrackManager track = _game.Get(() => Application.SunBurn.GetManager<TrackManager>());
            ISceneEntity car = _game.Get(() => track.PlayerCompetitor.Controller.ParentObject);
            // The target is whichever competitor is first in the list at the start.
            GI_RaceTrackManager_Competitor target = _game.Get(() => track.Competitors[0]);
            ISceneEntity other = _game.Get(() => target.Controller.ParentObject);
            _game.WaitUntil(() => track.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing, 10, "Racing");

            // An absorbed weapon is the only way to one (no pickup calls WeaponAdded). Horsepower,
            // fired with A, drives the wheels fifty times harder until a weapon absorbed meanwhile
            // ends it.
            PlayerWeaponComponent weapon = _game.Get(() => car.Components.GetComponent<PlayerWeaponComponent>());
            // The force is read from the first wheel in PlayerWheels for Enzo. A value 50 times
            // the normal force within 1 shows that Horsepower is active, and a return to normal
            // shows that it has ended.
            Func<float> force = () => ((BEPUVehiclePlugin.BEPUBasicWheel)CarFactory.PlayerWheels[CarType.Enzo][0]).Wheel.DrivingMotor.MaximumForwardForce;
            float normal = _game.Get(force);
            _game.Do(() => weapon.AbsorbWeapon(Weapons.Horsepower));
            _game.Press(GameHarness.A);
            Assert.Equal(normal * 50, _game.Get(force), 1f);
            _game.Do(() => weapon.AbsorbWeapon(Weapons.ResetLap));
            Assert.Equal(normal, _game.Get(force), 1f);
            // Absorbing ResetLap shows the weapon panel with its name.
            Assert.True(_game.Get(() => HDRGame.screen.IsVisible));
            Assert.Equal("Reset Lap", _game.Get(() => HDRGame.wname.Text));

            // The target on its first lap, halfway round; the player 25 behind, aiming at it.
            _game.Do(() => other.World = RaceScene.Along(4, 0));
            _game.WaitUntil(() => target.CurrentLap == 1, 2, "the target's lap");
            // A is held while the car is placed 25 behind the target and turned to face it.
            // Releasing A fires the weapon.
            _game.Hold(GameHarness.A, true);
            _game.Do(() =>
            {
                Vector3 at = other.World.Translation;
                Vector3 from = RaceScene.Along(4, -25).Translation;
                car.World = Matrix.CreateWorld(from, at - from, Vector3.Up);
            });
            _game.Hold(GameHarness.A, false);
            // The first stretch is taken as the midpoint of interfaces 0 and 1. The target must be
            // within 5 of it, and the weapon panel must be hidden once the shot has been used.
            Vector3 firstStretch = _game.Get(() => (track.GetInterface(0).Owner.World.Translation + track.GetInterface(1).Owner.World.Translation) / 2);
            _game.WaitUntil(() => Vector3.Distance(other.World.Translation, firstStretch) < 5, 3, "the target back between interfaces 0 and 1");
            Assert.False(_game.Get(() => HDRGame.screen.IsVisible));
            LeaveRace();
        }

        /// <summary>
        /// From the main menu: QUICK RACE, the style, steps presses of D-pad right (negative: left)
        /// on the laps or points button, SELECT CAR, and A on the first car. Waits until the race
        /// has loaded and returns the song that played at the menu.
        /// </summary>
        private Song StartRace(string style, int steps = 0)
        {
            _game.ToMainMenu();
            // RaceScene is installed before the style is chosen, so the race that loads is on the
            // test loop.
            _game.Do(RaceScene.Install);
            Song menuSong = _game.Get(() => MediaPlayer.Queue.ActiveSong);
            _game.ChooseStyle("QUICK RACE", style);
            _game.WaitForState("SelectTrackGameState");
            _game.WaitForText("SELECT CAR");
            // The sign of steps chooses left or right, and zero presses nothing, which leaves the
            // default laps or points.
            for (int i = 0; i < Math.Abs(steps); i++)
                _game.Press(steps < 0 ? GameHarness.DpadLeft : GameHarness.DpadRight);
            _game.Choose("SELECT CAR");
            _game.WaitForState("CarSelectGameState");
            _game.Frames(10);
            _game.Press(GameHarness.A);
            _game.WaitForState("Track1");
            // Loading can take up to 20 s before Track1 reports that its session has started.
            _game.WaitUntil(() => Track1.Instance != null && Track1.Instance.sessionstarted, 20, "the race to load");
            return menuSong;
        }

        /// <summary> Start, MAIN MENU on the pause menu, and back at the root of the main menu. </summary>
        private void LeaveRace()
        {
            // Start opens the pause menu, and MAIN MENU leaves the race.
            _game.Press(GameHarness.Start);
            _game.WaitForText("MAIN MENU");
            _game.Choose("MAIN MENU");
            _game.ToMainMenu();
        }
    }
}

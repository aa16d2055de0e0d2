using System.Linq;
using GTAttack.Core;
using HDRExample.Vehicle;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Rendering;
using Xunit;

namespace HDRExample.Tests
{
    /// <summary>
    /// The poker race's hand values (CardComponent.ScoreHand). A card is suit * 13 + rank, suits
    /// hearts, clubs, diamonds, spades and ranks A, 2 .. K, as the card triggers deal them.
    /// </summary>
    public class PokerHandTests
    {
        [Theory]
        [InlineData("7H 7C 7D 7S 7H", 30)] // five of a kind (cards are dealt with repeats)
        [InlineData("5C 6C 7C 8C 9C", 28)] // straight flush
        [InlineData("TS JS QS KS AS", 28)] // ace-high straight flush
        [InlineData("9H 2H 9C 9D 9S", 23)] // four of a kind
        [InlineData("3H 3C KS 3D KH", 18)] // full house, three low
        [InlineData("QH 2C QD 2S QS", 18)] // full house, pair low
        [InlineData("2D 9D 5D KD JD", 15)] // flush
        [InlineData("9H 6C 8D 5S 7H", 13)] // straight, unsorted
        [InlineData("AH JC QD KS TH", 13)] // ace-high straight
        [InlineData("AH 2C 3D 4S 5H", 0)]  // the ace counts high only
        [InlineData("4H 9S 4C JH 4D", 9)]  // three of a kind, lowest cards
        [InlineData("2H 8C JH 8D 8S", 9)]  // three of a kind, in the middle
        [InlineData("5H JD 2H 5C JS", 5)]  // two pair
        [InlineData("3D QH 7S QC 9H", 3)]  // pair
        [InlineData("2H 5C 9D JS KH", 0)]  // nothing
        public void ScoreHandValuesEachRank(string hand, int score)
        {
            var cards = new CardComponent();
            string[] names = hand.Split(' ');
            for (int i = 0; i < 5; i++)
                cards.Cards[i] = "HCDS".IndexOf(names[i][1]) * 13 + "A23456789TJQK".IndexOf(names[i][0]);

            Assert.Equal(score, cards.ScoreHand());
        }
    }

    /// <summary> Race rules on the RaceScene loop, in quick Battle races. </summary>
    public partial class GameJobs
    {
        [Fact, Order(850)]
        public void J10a_AnAIFinishingTheLapKeepsItsPlaceWhileTheRaceGoesOn()
        {
            StartRace("BATTLE", -2);
            TrackManager track = _game.Get(() => Application.SunBurn.GetManager<TrackManager>());
            GI_RaceTrackManager_Competitor ai = _game.Get(() => track.Competitors.First(c => c.Controller is GI_RaceDriverAIController));
            ISceneEntity car = _game.Get(() => ai.Controller.ParentObject);
            _game.WaitUntil(() => track.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing, 10, "Racing");

            // The AI round the loop gate by gate: its second crossing of interface 0 finishes the lap.
            for (int gate = 0; gate <= RaceScene.Interfaces; gate++)
            {
                _game.Do(() => car.World = RaceScene.Along(gate % RaceScene.Interfaces, 5));
                _game.WaitUntil(() => ai.Controller.CurrentInterfaceNum == (gate + 1) % RaceScene.Interfaces, 2, "gate " + gate);
            }
            Assert.Equal(2, _game.Get(() => ai.CurrentLap));
            Assert.Equal(1, _game.Get(() => ai.FinalPosition));

            // Only a local player's finish ends the race.
            _game.Frames(30);
            Assert.Equal(RaceTrackManager_RaceStatus.Racing, _game.Get(() => track.GetRaceStatus()));
            Assert.Equal(1, _game.Get(() => ai.FinalPosition));
            LeaveRace();
        }

        [Fact, Order(860)]
        public void AI_HeldStillRecoversForwardThenAfter3sIsResetMidSectionAndBacksUp()
        {
            StartRace("BATTLE");
            TrackManager track = _game.Get(() => Application.SunBurn.GetManager<TrackManager>());
            GI_RaceDriverAIController ai = _game.Get(() => track.Competitors.Select(c => c.Controller).OfType<GI_RaceDriverAIController>().First());
            _game.WaitUntil(() => track.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing, 10, "Racing");
            _game.WaitUntil(() => ai.GetNavigationMode() == GI_RaceDriverNavigationMode.LineFollowing && ai.GetCurrentMPH() > 30, 10, "the AI under way");

            // It runs into a wall: held still, it drives forward out of it at 0.55.
            var held = _game.Get(() =>
            {
                var wall = new Wall(_game.Game, ai);
                _game.Game.Components.Add(wall);
                return new { wall, section = ai.CurrentInterfaceNum };
            });
            _game.Frames(30);
            Assert.Equal(GI_RaceDriverNavigationMode.Recovery, _game.Get(() => ai.GetNavigationMode()));
            Assert.Equal(0.55f, _game.Get(() => ai.GetThrottle()));

            // 3 s on (90 frames at 30 Hz) it is put in the middle of its section and backs up.
            _game.WaitUntil(() => !held.wall.Holding, 5, "the reset");
            Assert.InRange(held.wall.Frames, 89, 93);
            Vector3 middle = (RaceScene.Along((held.section + RaceScene.Interfaces - 1) % RaceScene.Interfaces, 0).Translation
                + RaceScene.Along(held.section, 0).Translation) / 2;
            Assert.InRange(Vector2.Distance(new Vector2(held.wall.MovedTo.X, held.wall.MovedTo.Z), new Vector2(middle.X, middle.Z)), 0, 0.5f);
            Assert.Equal(-1f, _game.Get(() => ai.GetThrottle()));

            // About a second later it drives forward again and finds the race line.
            _game.WaitUntil(() => ai.GetNavigationMode() == GI_RaceDriverNavigationMode.LineFollowing, 10, "line following");
            _game.Do(() => _game.Game.Components.Remove(held.wall));
            LeaveRace();
        }

        /// <summary>
        /// Holds a car still where it was at its first update, as a wall it ran into would, after
        /// each frame's update; lets go once something else has moved the car away.
        /// </summary>
        private sealed class Wall : GameComponent
        {
            private readonly RaceDriverAbstractController _car;
            private Matrix _pose;

            public Wall(Game game, RaceDriverAbstractController car) : base(game)
            {
                _car = car;
                Holding = true;
            }

            public bool Holding { get; private set; }
            public int Frames { get; private set; }
            public Vector3 MovedTo { get; private set; }

            public override void Update(GameTime gameTime)
            {
                if (!Holding)
                    return;
                if (Frames == 0)
                    _pose = _car.ParentObject.World;
                else if (Vector3.Distance(_car.ParentObject.World.Translation, _pose.Translation) > 1)
                {
                    Holding = false;
                    MovedTo = _car.ParentObject.World.Translation;
                    return;
                }
                _car.ParentObject.World = _pose;
                _car.rigidbody.LinearVelocity = Vector3.Zero;
                Frames++;
            }
        }
    }
}

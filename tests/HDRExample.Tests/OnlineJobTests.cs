using System;
using System.Collections.Generic;
using GTAttack.Sessions.Live;
using HDRExample.LiveSessions.Live;
using HDRExample.Screens;
using HDRExample.Vehicle;
using Indiefreaks.AceOnSteroids;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using SynapseGaming.LightingSystem.Rendering;
using Xunit;

namespace HDRExample.Tests
{
    /// <summary>
    /// The online jobs (host, join, lobby packets, the LIVE race), with trial off, against a peer of
    /// the test's own.
    /// </summary>
    public partial class GameJobs
    {
        [Fact, Order(600)]
        public void J8_HostOpensTheLobbyAndTradesCarAndRacePackets()
        {
            _game.ToMainMenu();
            Guide.SimulateTrialMode = false;
            OnlinePeer peer = null;
            try
            {
                ChooseHost();
                _game.WaitForState("LobbyGameState");
                _game.WaitUntil(() => _game.VisibleTexts().Contains("Player One.....NOT READY"), 10, "the host's row");
                Assert.True(_game.Get(() => LiveSessionManager._networkSession.IsHost));

                peer = OnlinePeer.Join(_game);
                _game.WaitUntil(() => _game.VisibleTexts().Contains(OnlinePeer.Gamertag + ".....NOT READY"), 10, "the peer's row");

                // D-pad right: the host's car (GT9 -> Atilog) goes to the peer.
                _game.Press(GameHarness.DpadRight);
                _game.WaitUntil(() => peer.Received(MessageTypes.CarSelect).Count == 1, 5, "the car packet");
                Assert.Equal(new byte[] { (byte)MessageTypes.CarSelect, 1 }, peer.Received(MessageTypes.CarSelect)[0]);

                // X, then right on the race type: BATTLE -> ELIMINATION goes to the peer as style 1,
                // laps 4, points 4, track 0; the host's car stays as it was.
                _game.Press(GameHarness.X);
                _game.Press(GameHarness.DpadRight);
                _game.WaitUntil(() => peer.Received(MessageTypes.RaceInfo).Count == 1, 5, "the race packet");
                Assert.Equal(new byte[] { (byte)MessageTypes.RaceInfo, 1, 4, 4, 0 }, peer.Received(MessageTypes.RaceInfo)[0]);
                // Right again: POKER, points 4 shown as 5, which the host itself races to; then BATTLE.
                _game.Press(GameHarness.DpadRight);
                _game.WaitForText("POKER");
                Assert.Contains("POINTS: 5", _game.VisibleTexts());
                Assert.Equal(5, _game.Get(() => HDRGame.PokerPoints));
                _game.Press(GameHarness.DpadRight);
                _game.WaitForText("BATTLE");
                _game.Press(GameHarness.B);
                Assert.Single(peer.Received(MessageTypes.CarSelect));

                // The peer's car (Mumati) shows in its row and is kept for the race.
                peer.Send(w => w.Write(new byte[] { (byte)MessageTypes.CarSelect, (byte)CarType.Mumati }));
                _game.WaitUntil(() => _game.VisibleTexts().Contains("Mumati"), 5, "the peer's car");
                Assert.Equal(new[] { "Atilog", "Mumati", "NONE", "NONE" }, _game.VisibleTexts().FindAll(t => t == "NONE" || t == "Atilog" || t == "Mumati" || t == "GT9"));
                GamePlayNetworkManager network = _game.Get(() => GTAttack.Core.Application.SunBurn.GetManager<GamePlayNetworkManager>());
                Assert.Equal(CarType.Mumati, _game.Get(() => GameHarness.Field<Dictionary<int, CarType>>(network, "cars")[peer.Session.LocalGamers[0].Id]));

                // Back, QUIT: the lobby closes the session and returns to the menu.
                _game.Press(GameHarness.Back);
                _game.WaitForText("QUIT");
                _game.Choose("QUIT");
                _game.WaitForState("MainMenuGameState");
                Assert.Null(_game.Get(() => LiveSessionManager._networkSession));
                _game.ToMainMenu();
            }
            finally
            {
                peer?.Dispose();
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact, Order(605)]
        public void J8_ASignInClosesTheLobbyAndASecondPlayerMayNotGoOnline()
        {
            _game.ToMainMenu();
            Guide.SimulateTrialMode = false;
            try
            {
                ChooseHost();
                _game.WaitForState("LobbyGameState");

                // A profile signing in on pad two ends the lobby and its session.
                _game.Do(() => SignedInGamer.SignIn(PlayerIndex.Two, "Player Two"));
                _game.WaitForState("MainMenuGameState");
                Assert.Null(_game.Get(() => LiveSessionManager._networkSession));

                // With two players here, HOST is refused.
                _game.WaitForText("ONLINE");
                ChooseHost();
                _game.WaitForText("ONLY ONE PLAYER MAY BE SIGNED IN");
                Assert.Equal("MainMenuGameState", _game.State);
                _game.Press(GameHarness.B);
            }
            finally
            {
                _game.Do(() => SignedInGamer.SignOut(PlayerIndex.Two));
                Guide.SimulateTrialMode = true;
            }
            _game.ToMainMenu();
        }

        [Fact, Order(607)]
        public void J8_PlayerOneSigningOutInTheLobbyBringsBackTheTitle()
        {
            _game.ToMainMenu();
            string gamertag = _game.Get(() => SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag);
            Guide.SimulateTrialMode = false;
            try
            {
                ChooseHost();
                _game.WaitForState("LobbyGameState");
                _game.Do(() => SignedInGamer.SignOut(PlayerIndex.One));
                _game.WaitForState("MainMenuGameState");
                _game.WaitForText("PRESS START");
                Assert.Null(_game.Get(() => LiveSessionManager._networkSession));
            }
            finally
            {
                _game.SignInAgain(gamertag);
                Guide.SimulateTrialMode = true;
            }
            _game.ToMainMenu();
        }

        [Fact, Order(610)]
        public void J9_JoinFindsNoSessionThenJoinsTheHostAndTakesItsRaceInfo()
        {
            _game.ToMainMenu();
            Guide.SimulateTrialMode = false;
            OnlinePeer peer = null;
            try
            {
                ChooseJoin();
                _game.WaitForText("NO SESSIONS FOUND", 5);
                _game.Press(GameHarness.B);

                // Another machine hosts; JOIN again takes part in its session once.
                peer = OnlinePeer.Host(_game);
                ChooseJoin();
                _game.WaitForState("LobbyGameState");
                _game.WaitUntil(() => _game.VisibleTexts().Contains("Player One.....NOT READY"), 10, "the lobby rows");
                Assert.Equal(new[] { OnlinePeer.Gamertag + ".....NOT READY", "Player One.....NOT READY", "EMPTY", "EMPTY" },
                    _game.VisibleTexts().FindAll(t => t.Contains(".....") || t == "EMPTY"));
                Assert.False(_game.Get(() => LiveSessionManager._networkSession.IsHost));
                Assert.Equal(2, _game.Get(() => peer.Session.AllGamers.Count));

                // The host's race info: poker (2), laps 4, points 9 (shown 10), track 3.
                peer.Send(w => w.Write(new byte[] { (byte)MessageTypes.RaceInfo, 2, 4, 9, 3 }));
                _game.WaitUntil(() => _game.VisibleTexts().Contains("POKER"), 5, "the race info");
                Assert.Contains("POINTS: 10", _game.VisibleTexts());
                Assert.Contains("City 4", _game.VisibleTexts());
                Assert.Equal((RaceStyle.Poker, 10, 3), _game.Get(() => (HDRGame.raceStyle, HDRGame.PokerPoints, HDRGame.Track)));

                // The host leaves: the lobby returns to the menu.
                peer.Dispose();
                peer = null;
                _game.WaitForState("MainMenuGameState");
                _game.ToMainMenu();
            }
            finally
            {
                peer?.Dispose();
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact, Order(620)]
        public void J11_LiveRaceTakesTheHostsClockAndStartAndMovesTheGhostCar()
        {
            _game.ToMainMenu();
            _game.Do(RaceScene.Install);
            Guide.SimulateTrialMode = false;
            OnlinePeer peer = null, second = null;
            try
            {
                // The game joins the peer's lobby, then a second peer; the peers pick Mumati and
                // Atilog, all get ready and the first peer starts the match.
                peer = OnlinePeer.Host(_game);
                ChooseJoin();
                _game.WaitForState("LobbyGameState");
                second = OnlinePeer.Join(_game);
                peer.Send(w => w.Write(new byte[] { (byte)MessageTypes.CarSelect, (byte)CarType.Mumati }));
                second.Send(w => w.Write(new byte[] { (byte)MessageTypes.CarSelect, (byte)CarType.Atilog }));
                _game.Press(GameHarness.Start);
                _game.Do(() =>
                {
                    peer.Session.LocalGamers[0].IsReady = true;
                    second.Session.LocalGamers[0].IsReady = true;
                    peer.Session.StartGame();
                });
                _game.WaitForState("Track1");
                _game.WaitUntil(() => Track1.Instance != null && Track1.Instance.sessionstarted, 30, "the race to load");
                TrackManager track = _game.Get(() => GTAttack.Core.Application.SunBurn.GetManager<TrackManager>());
                GI_RaceTrackManager_Competitor ghost = _game.Get(() => track.Competitors.Find(c => c.Controller.GetType().Name == "GhostInputController"));
                Assert.Contains(_game.Get(() => ghost.Controller.ParentObject),
                    _game.Get(() => GameHarness.Field<Dictionary<CarType, SceneObject[]>>(typeof(CarFactory), "AllCars")[CarType.Mumati]));

                // Three racers: the second peer's Atilog stands on grid slot 2, its local id.
                Assert.Equal(3, _game.Get(() => track.Competitors.Count));
                SceneObject[] atilogs = _game.Get(() => GameHarness.Field<Dictionary<CarType, SceneObject[]>>(typeof(CarFactory), "AllCars")[CarType.Atilog]);
                GI_RaceTrackManager_Competitor secondGhost = _game.Get(() => track.Competitors.Find(c => Array.IndexOf(atilogs, c.Controller.ParentObject) >= 0));
                Assert.Equal("GhostInputController", secondGhost.Controller.GetType().Name);
                Assert.InRange(Vector3.Distance(new Vector3(-4, 0, 28.75f), _game.Get(() => secondGhost.Controller.ParentObject.World.Translation)), 0, 1);

                // Loaded: the game tells the host and holds its countdown; the host's clock comes
                // back answered.
                _game.WaitUntil(() => peer.Received(MessageTypes.LevelLoaded).Count == 1, 10, "LevelLoaded");
                peer.Send(w => { w.Write((byte)MessageTypes.SynchClockSend); w.Write(50000); });
                _game.WaitUntil(() => peer.Received(MessageTypes.SynchClockRespond).Count == 1, 5, "the clock's answer");
                Assert.InRange(_game.Get(() => GamePlayNetworkManager.NetWorkClock), 50000, 52000);
                Assert.Equal(float.MaxValue, _game.Get(() => track.GetReadyTimeDuration));

                // The host announces the start 1.5 s ahead on its clock: the countdown ends then.
                peer.Send(w => { w.Write((byte)MessageTypes.AnnounceRaceStart); w.Write(GamePlayNetworkManager.NetWorkClock + 1500); });
                _game.WaitUntil(() => track.GetReadyTimeDuration < 2, 5, "the announced start");
                Assert.InRange(_game.Get(() => track.GetReadyTimeDuration), 1.3f, 1.5f);
                _game.WaitUntil(() => track.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing, 5, "Racing");
                Assert.Equal(GameStatus.Race, _game.Get(() => GamePlayNetworkManager.Status));
                _game.WaitUntil(() => peer.Received(MessageTypes.PositionInputUpdate).Count > 0, 5, "the game's position");

                // The peer's position and input move its ghost car; its mine lands where it dropped it.
                Matrix world = RaceScene.Along(2, 0);
                peer.Send(w =>
                {
                    w.Write((byte)MessageTypes.PositionInputUpdate);
                    w.Write(GamePlayNetworkManager.NetWorkClock);
                    w.Write(-0.5f);
                    w.Write(0f);
                    w.Write(1f);
                    w.Write(world);
                    w.Write(Vector3.Zero);
                    w.Write(Vector3.Zero);
                });
                _game.Frames(5);
                Assert.Equal(-0.5f, _game.Get(() => GameHarness.Field<float>(ghost.Controller, "XLeft")));
                Assert.Equal(1f, _game.Get(() => GameHarness.Field<float>(ghost.Controller, "RTrigger")));
                Assert.InRange(Vector3.Distance(world.Translation, _game.Get(() => ghost.Controller.ParentObject.World.Translation)), 0, 1);

                Matrix mine = RaceScene.Along(4, 0);
                peer.Send(w =>
                {
                    w.Write((byte)MessageTypes.ActivateWeapon);
                    w.Write(GamePlayNetworkManager.NetWorkClock);
                    w.Write((byte)Weapons.Mine);
                    w.Write(mine);
                });
                _game.Frames(5);
                Assert.Equal(mine, _game.Get(() => MineParticleComponent.Pools[ghost.GetGameManagerID()].World));

                // The host leaves: the race closes and the menu comes back.
                peer.Dispose();
                peer = null;
                _game.WaitForState("MainMenuGameState");
                _game.ToMainMenu();
            }
            finally
            {
                peer?.Dispose();
                second?.Dispose();
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary> From the root of the main menu: ONLINE, then HOST. </summary>
        private void ChooseHost()
        {
            _game.Choose("ONLINE");
            _game.WaitForText("HOST");
            _game.Choose("HOST");
        }

        /// <summary> From the root of the main menu: ONLINE, then JOIN. </summary>
        private void ChooseJoin()
        {
            _game.Choose("ONLINE");
            _game.WaitForText("JOIN");
            _game.Choose("JOIN");
        }
    }

    /// <summary>
    /// The test's gamer on "another machine": a NetworkSession of the in-process stand-in played by a
    /// profile that is not signed in here, so the game sees it only as a remote gamer. It runs on the
    /// game thread, between frames.
    /// </summary>
    public sealed class OnlinePeer : IDisposable
    {
        public const string Gamertag = "Peer";

        private readonly GameHarness _game;
        private readonly List<byte[]> _received = new List<byte[]>();
        private readonly PacketReader _reader = new PacketReader();
        private readonly PacketWriter _writer = new PacketWriter();

        private OnlinePeer(GameHarness game, Func<NetworkSession> open)
        {
            _game = game;
            Session = game.Get(open);
        }

        public NetworkSession Session { get; }

        public static OnlinePeer Host(GameHarness game)
        {
            return new OnlinePeer(game, () => NetworkSession.Create(NetworkSessionType.PlayerMatch,
                new[] { SignedInGamer.OnAnotherMachine(Gamertag) }, 4, 0, null));
        }

        /// <summary> Joins the first open session (the game's). </summary>
        public static OnlinePeer Join(GameHarness game)
        {
            return new OnlinePeer(game, () => NetworkSession.Join(NetworkSession.Find(NetworkSessionType.PlayerMatch,
                new[] { SignedInGamer.OnAnotherMachine(Gamertag) }, null)[0]));
        }

        /// <summary> Updates the session and returns every packet of that type received so far. </summary>
        public List<byte[]> Received(MessageTypes type)
        {
            return _game.Get(() =>
            {
                Session.Update();
                while (Session.LocalGamers[0].IsDataAvailable)
                {
                    Session.LocalGamers[0].ReceiveData(_reader, out NetworkGamer sender);
                    _received.Add(_reader.ReadBytes(_reader.Length));
                }
                return _received.FindAll(packet => packet[0] == (byte)type);
            });
        }

        /// <summary> Sends what the action writes (on the game thread) to every other gamer. </summary>
        public void Send(Action<PacketWriter> write)
        {
            _game.Do(() =>
            {
                write(_writer);
                Session.LocalGamers[0].SendData(_writer, SendDataOptions.ReliableInOrder);
            });
        }

        public void Dispose()
        {
            _game.Do(Session.Dispose);
        }
    }
}

/*
 * Runs networked races over an XNA network session, acting as host when this machine created a
 * wide-area session and as client when it joined one. Each Update adds frame time to a millisecond
 * clock, drains incoming packets and then acts on the shared Status. In LevelLoaded, clients
 * report to the host; the host then sends its clock, each client adopts it plus half the round
 * trip and replies, and the host announces a start six seconds ahead. During Race, local input and
 * the state stored by UpdatePlayerPosition go to one remote gamer per frame. Remote packets reach
 * ghost components registered through Submit under network ids.
 */
using System;
using System.Collections.Generic;
using Indiefreaks.AceOnSteroids;
using GTAttack.Logic;
using GTAttack.Sessions;
using GTAttack;
using GTAttack.Input;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using GTAttack.Core;
using HDRExample.Screens;
using HDRExample.Vehicle;
using GTAttack.Sessions.Live;

namespace HDRExample.LiveSessions.Live
{
    /// <summary>
    /// Manages game play for networked sessions where logically networked remote players are mapped one to one to a remote controller.
    /// Sending outbound motion state and weapons activations of the local player and inbound motion state and weapon activations of remote players.
    /// </summary>
    public class GamePlayNetworkManager : IRenderableManager, IUpdatableManager
    {
        #region Members
        /// <summary>
        /// Shared game phase that Update and the gamer-left handler branch on; this class sets
        /// Lobby on create or join and PreRace on game start, and it is public static, so other
        /// code can change it too.
        /// </summary>
        public static GameStatus Status;
        /// <summary>
        /// True after a wide-area session is created or joined, false once it closes; Update does
        /// nothing while false, and the host's ping exchange with joiners also requires it.
        /// </summary>
        private bool sessionexists = false; //indicates whether there is an session to play in or not
        /// <summary>
        /// One reader and one writer are reused for every packet; each send path writes a whole
        /// packet and sends it right away, since SendData empties the writer.
        /// </summary>
        private readonly PacketReader _packetReader = new PacketReader();
        private PacketWriter _packetWriter = new PacketWriter();

        /// <summary>
        /// Cast from the registered ISessionManager, so construction throws if that manager is not
        /// a LiveSessionManager.
        /// </summary>
        private LiveSessionManager sessionmanager; //set during construction
        /// <summary>
        /// True on the machine that created the session; only the host counts LevelLoaded messages,
        /// starts clock sync, announces the start and resyncs during the race.
        /// </summary>
        private bool isHost;
        /// <summary>
        /// Fetched on the first LevelLoaded update; the AnnounceRaceStart and SynchClockRespond
        /// handlers set its countdown, so they rely on that fetch having happened.
        /// </summary>
        private TrackManager trackmanager;
        /// <summary>
        /// Round-robin index into RemoteGamers for race-state packets; it is wrapped by modulo
        /// before each use, so it stays valid when gamers leave.
        /// </summary>
        private int updatecounter;
        /// <summary>
        /// Host-only milliseconds since the last clock resync during Race; a resync is sent once it
        /// passes 2000.
        /// </summary>
        private int timer;
        /// <summary>
        /// Makes the host's first clock sync happen once per game; OnSessionStarted resets it.
        /// </summary>
        private bool synchclocksent;
        /// <summary>
        /// Latest local physics state set by UpdatePlayerPosition; each race frame sends the world
        /// matrix and both velocities.
        /// </summary>
        private Vector3 linearvelocity = Vector3.Zero;
        private Vector3 angularvelocity = Vector3.Zero;
        private Matrix World = Matrix.Identity;
        #endregion

        #region Constructor

        /// <summary>
        /// Takes the graphics device from the core system and subscribes to session lifetime
        /// events; the per-session network events are attached later, in the created and joined
        /// handlers.
        /// </summary>
        public GamePlayNetworkManager(IManagerServiceProvider sceneinterface)
        {
            GraphicsDeviceManager = SunBurnCoreSystem.Instance.GraphicsDeviceManager;
            OwnerSceneInterface = sceneinterface;
            sessionmanager = (LiveSessionManager)OwnerSceneInterface.GetManager<ISessionManager>(true);
            sessionmanager.SessionCreated += new System.EventHandler(OnSessionCreated);
            sessionmanager.SessionClosed += new System.EventHandler(OnSessionClosed);
            sessionmanager.SessionJoined += new System.EventHandler(OnSessionJoined);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The four ghost dictionaries are filled by Submit and created in OnSessionStarted, so
        /// they are null before the first game starts; ListenIncoming null-checks them before
        /// routing packets.
        /// </summary>
        private Dictionary<int, GhostInputController> GhostControllers;//keys are network ids
        private Dictionary<int, PositionReceiverComponent> PositionReceivers;//keys are network ids
        private Dictionary<int, GhostCardComponent> CardComponents;//keys are network ids
        private Dictionary<int, GhostWeaponComponent> GhostWeapons;//keys are network ids
        /// <summary>
        /// Local ids are positions in the sorted list of network ids, and the two dictionaries are
        /// inverses; for example, ids 7, 2, 5 sort to 2, 5, 7, giving local 0 to 2, 1 to 5 and 2 to
        /// 7.
        /// </summary>
        private Dictionary<int, int> NetToLocal;//keys are network ids
        private Dictionary<int, int> LocalToNet;//keys are local ids
        /// <summary>
        /// Network id of this machine's first local gamer, set on create or join; Submit skips this
        /// id and isLocalLocalID compares against it.
        /// </summary>
        private int LocalGamerID = 0; //the current local instance id
        /// <summary>
        /// Milliseconds; reset to 0 on create or join and advanced every Update; clients replace it
        /// with the host's clock on each SynchClockSend, so all machines share roughly one timeline
        /// for timestamps.
        /// </summary>
        public static int NetWorkClock = 0;//network clock
        private Dictionary<int, string> Names;//keys are network ids, used to store gamertags
        /// <summary>
        /// Set from AllGamers at game start and recounted when a gamer leaves during PreRace or
        /// LevelLoaded.
        /// </summary>
        public int NumberOfPlayers;//total racers
        /// <summary>
        /// Host-only count of ping rounds still owed to each remote joiner; it starts at 10 on
        /// join.
        /// </summary>
        private Dictionary<int, int> DummyList = new Dictionary<int, int>();//keys are network ids
        /// <summary>
        /// Car choice per network id, recreated on create or join; lobby joiners default to Enzo
        /// and CarSelect packets overwrite the choice.
        /// </summary>
        private Dictionary<int, CarType> cars;//keys are network ids
        /// <summary>
        /// Seconds until the race starts, computed from AnnounceRaceStart; float.MaxValue until
        /// then.
        /// </summary>
        private float time = float.MaxValue;//starting race timer
        private int levelloadedmessagesreceived;
        /// <summary>
        /// Makes the one-time LevelLoaded setup run on the first Update in that state;
        /// OnSessionStarted sets it again.
        /// </summary>
        private bool firstLevelLoadedUpdate = true;

        /// <summary>
        /// Only clears the flag, so Update stops; the event handlers and the per-game dictionaries
        /// are left as they are.
        /// </summary>
        private void OnSessionClosed(object sender, System.EventArgs e)
        {
            sessionexists = false;
        }

        #region Public Methods

        /// <summary>
        /// Throws KeyNotFoundException for an unmapped local id, and NullReferenceException before
        /// any game has started.
        /// </summary>
        public int getNetworkID(int localid)
        {
            return LocalToNet[localid];
        }

        /// <summary>
        /// True when the racer in that local slot belongs to this machine's first local gamer.
        /// </summary>
        public bool isLocalLocalID(int localid)
        {
            return (LocalToNet[localid] == LocalGamerID);
        }

        /// <summary>
        /// Sends a reliable ActivateWeapon packet to each remote gamer: type byte, send-time clock,
        /// weapon byte, world matrix. Receivers subtract the clock to get the delay. Nothing is
        /// sent when there is no local gamer.
        /// </summary>
        public void RegisterWeapon(Weapons weapon, Matrix world)
        {
            // The packet is written again inside the loop because each SendData empties the
            // writer.
            foreach (NetworkGamer gm in LiveSessionManager._networkSession.RemoteGamers)
            {
                if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
                {
                    _packetWriter.Write((byte)MessageTypes.ActivateWeapon);
                    _packetWriter.Write(NetWorkClock);
                    _packetWriter.Write((byte)weapon);
                    _packetWriter.Write(world);
                    LiveSessionManager._networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.Reliable, gm);
                }
            }
        }

        #endregion

        private void OnPlayerJoined(object sender, IdentifiedPlayerEventArgs e)
        {
            if (Status == GameStatus.Lobby)
            {
                if (sessionexists && isHost) //a new player joined so update everyone's number of players
                {
                    //no such operation as they get updated whenever updates happen
                }
            }
        }

        private void OnPlayerLeft(object sender, EventArgs e)
        {
            IdentifiedPlayerEventArgs args = (IdentifiedPlayerEventArgs)e;
            if (Status == GameStatus.Lobby)
            {
                if (sessionexists && isHost) //a player left so update everyone's number of players
                {
                    //no such operation as they get updated whenever updates happen and other events are taken care of
                }
            }
        }

        /// <summary>
        /// Client-side setup for wide-area sessions only; it mirrors OnSessionCreated except that
        /// isHost is false. It reads LocalGamers[0], so it throws when no local gamer exists.
        /// </summary>
        private void OnSessionJoined(object sender, System.EventArgs e)
        {
            if (GTAttack.Sessions.SessionManager.CurrentSession.SessionType == SessionType.WideAreaNetwork)
            {
                cars = new Dictionary<int, CarType>();
                isHost = false;
                sessionexists = true;
                Status = GameStatus.Lobby;
                GTAttack.Sessions.SessionManager.CurrentSession.PlayerJoined += new System.EventHandler<IdentifiedPlayerEventArgs>(OnPlayerJoined);
                GTAttack.Sessions.SessionManager.CurrentSession.PlayerLeft += new System.EventHandler<IdentifiedPlayerEventArgs>(OnPlayerLeft);
                // GameStarted builds the per-game id maps in OnSessionStarted.
                LiveSessionManager._networkSession.GameStarted += new System.EventHandler<GameStartedEventArgs>(OnSessionStarted);
                LiveSessionManager._networkSession.GamerJoined += new System.EventHandler<GamerJoinedEventArgs>(OnGamerJoined);
                LiveSessionManager._networkSession.GamerLeft += new System.EventHandler<GamerLeftEventArgs>(OnGamerLeft);
                // Starts at 0 and is replaced by the host's clock at the first SynchClockSend.
                NetWorkClock = 0;
                LocalGamerID = LiveSessionManager._networkSession.LocalGamers[0].Id;
            }
        }

        /// <summary>
        /// Runs for Live games only. It rebuilds every per-game dictionary, so registrations from
        /// an earlier game are dropped and Submit must be called again.
        /// </summary>
        private void OnSessionStarted(object sender, GameStartedEventArgs e)
        {
            if (HDRGame.gameType == GameType.Live)
            {
                levelloadedmessagesreceived = 0;
                NumberOfPlayers = LiveSessionManager._networkSession.AllGamers.Count;
                Status = GameStatus.PreRace;
                Names = new Dictionary<int, string>();
                NetToLocal = new Dictionary<int, int>();
                LocalToNet = new Dictionary<int, int>();
                GhostControllers = new Dictionary<int, GhostInputController>();
                PositionReceivers = new Dictionary<int, PositionReceiverComponent>();
                GhostWeapons = new Dictionary<int, GhostWeaponComponent>();
                // Created only for poker races; otherwise it may be null, and CardScore packets
                // are then ignored.
                if (HDRGame.raceStyle == RaceStyle.Poker)
                    CardComponents = new Dictionary<int, GhostCardComponent>();
                // Ids are sorted before local ids are assigned, so local numbering does not depend
                // on AllGamers order; any machine that sees the same set of ids derives the same
                // mapping.
                int[] keys = new int[LiveSessionManager._networkSession.AllGamers.Count];
                for (int i = 0; i < keys.Length; i++)
                {
                    keys[i] = LiveSessionManager._networkSession.AllGamers[i].Id;
                    Names.Add(LiveSessionManager._networkSession.AllGamers[i].Id, LiveSessionManager._networkSession.AllGamers[i].Gamertag);
                }
                Array.Sort<int>(keys);
                for (int i = 0; i < keys.Length; i++)
                {
                    LocalToNet.Add(i, keys[i]);
                    NetToLocal.Add(keys[i], i);
                }
                // Creates one racer per local id, named with its gamertag, in local-id order.
                RaceManager racemanager = (RaceManager)OwnerSceneInterface.GetManager(typeof(RaceManager), true);
                racemanager.NumberLivePlayers = keys.Length;
                for (int i = 0; i < keys.Length; i++) //create the new racers based on the local ids
                    racemanager.createPlayer(i, Names[LocalToNet[i]]);
                racemanager.setRaceType(GameType.Live);
                // Resets the per-game flags so the next LevelLoaded phase runs the ready handshake
                // and clock sync again.
                firstLevelLoadedUpdate = true;
                synchclocksent = false;
            }
        }

        /// <summary>
        /// Drains all pending packets for every local gamer. The first byte selects the handler,
        /// and the remaining fields must be read in the order the sender wrote them. An unknown
        /// type reads nothing more, and the next ReceiveData replaces the reader's contents.
        /// </summary>
        private void ListenIncoming()
        {
            NetworkGamer sender;
            foreach (LocalNetworkGamer local in LiveSessionManager._networkSession.LocalGamers)
                while (local.IsDataAvailable)
                {
                    local.ReceiveData(_packetReader, out sender);
                    MessageTypes messagetype = (MessageTypes)_packetReader.ReadByte();
                    switch (messagetype)
                    {
                        // Client side of the join ping: an empty reply goes back to whoever
                        // pinged.
                        case MessageTypes.DummySend:
                            _packetWriter.Write((byte)MessageTypes.DummyRespond);
                            local.SendData(_packetWriter, SendDataOptions.Reliable, sender);
                            break;
                        // Only the host handles replies; continue moves to the next packet, which
                        // has the same effect as break because nothing follows the switch.
                        case MessageTypes.DummyRespond:
                            if (!isHost)
                                continue;
                            if (!HandleDummyResponse(sender)) //see if handle response returns true if the responses are over
                                continue;
                            break;
                        // The client takes the host's clock plus half the round trip; for example,
                        // 12000 with an 80 ms round trip gives 12000 + 40 = 12040. The cast
                        // applies before the division, so the fraction is truncated.
                        case MessageTypes.SynchClockSend:
                            if (!isHost)//only host can send clock attributes
                            {
                                NetWorkClock = _packetReader.ReadInt32() + (int)sender.RoundtripTime.TotalMilliseconds / 2; //time it takes to send is roundtriptime / 2
                                // A reply is sent only during LevelLoaded; resyncs during Race
                                // adjust the clock without replying.
                                if (Status == GameStatus.LevelLoaded) //ready to send sychnronized clock time
                                {
                                    if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
                                    {
                                        _packetWriter.Write((byte)MessageTypes.SynchClockRespond);
                                        LiveSessionManager._networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.Reliable, LiveSessionManager._networkSession.Host);//Send the response to the host
                                    }
                                }
                            }
                            break;
                        // The countdown is the announced start clock minus the local clock, in
                        // seconds; for example, start 18040 with the clock at 12100 gives 5.94.
                        // The track timer restarts and voice is enabled to every remote gamer.
                        case MessageTypes.AnnounceRaceStart:
                            time = ((_packetReader.ReadInt32() - NetWorkClock) / 1000.0f);//calculate how much should go before race starts
                            trackmanager.GetReadyTimeDuration = time; //set independent of current trackmanager's timer
                            trackmanager.GetReadyTimer = 0;
                            foreach (NetworkGamer gm in LiveSessionManager._networkSession.RemoteGamers)
                                LiveSessionManager._networkSession.LocalGamers[0].EnableSendVoice(gm, true);
                            break;
                        // Layout: clock, left stick X, left trigger, right trigger, world matrix,
                        // linear velocity, angular velocity, matching the Race branch of Update.
                        // Every field is read even when no ghost is registered.
                        case MessageTypes.PositionInputUpdate:
                            int remoteid = sender.Id;
                            int remotetime = _packetReader.ReadInt32();
                            NetInput remoteInput = default(NetInput);
                            remoteInput.leftX = _packetReader.ReadSingle();
                            remoteInput.lefttrigger = _packetReader.ReadSingle();
                            remoteInput.righttrigger = _packetReader.ReadSingle();
                            GhostInputController ghostController;
                            if (GhostControllers != null && GhostControllers.TryGetValue(remoteid, out ghostController))
                                ghostController.SetInput(remoteInput, remotetime);
                            Matrix remoteWorld = _packetReader.ReadMatrix();
                            Vector3 remoteLinear = _packetReader.ReadVector3();
                            Vector3 remoteAngular = _packetReader.ReadVector3();
                            PositionReceiverComponent positionReceiver;
                            if (PositionReceivers != null && PositionReceivers.TryGetValue(remoteid, out positionReceiver))
                                positionReceiver.UpdateEntity(remotetime, remoteWorld, remoteLinear, remoteAngular);
                            break;
                        // Delay is the local clock minus the sender's clock; for example, 20000 -
                        // 19950 gives 50 ms since the weapon fired.
                        case MessageTypes.ActivateWeapon:
                            int ghosttime = NetWorkClock - _packetReader.ReadInt32();//calculate delay
                            Weapons weaponType = (Weapons)_packetReader.ReadByte();
                            Matrix weaponworld = _packetReader.ReadMatrix();
                            GhostWeaponComponent ghostWeapon;
                            if (GhostWeapons != null && GhostWeapons.TryGetValue(sender.Id, out ghostWeapon))
                                ghostWeapon.SetWeapon(weaponType, ghosttime, weaponworld);
                            break;
                        // The host compares this count with the number of other gamers in Update.
                        case MessageTypes.LevelLoaded:
                            levelloadedmessagesreceived++;
                            break;
                        // Every reply received by the host during LevelLoaded repeats this step:
                        // it restarts the host's own six-second countdown and announces to every
                        // remote gamer a start 6000 ms after the current clock.
                        case MessageTypes.SynchClockRespond:
                            if (isHost)//only host can initiate communications
                            {
                                if (Status == GameStatus.LevelLoaded)
                                {
                                    trackmanager.GetReadyTimeDuration = 6.0f;
                                    trackmanager.GetReadyTimer = 0;
                                    foreach (NetworkGamer gm in LiveSessionManager._networkSession.RemoteGamers)
                                    {
                                        if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
                                        {
                                            _packetWriter.Write((byte)MessageTypes.AnnounceRaceStart);
                                            _packetWriter.Write((NetWorkClock + (int)(6.0f * 1000)));//accurate

                                            LiveSessionManager._networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.Reliable, gm);
                                            LiveSessionManager._networkSession.LocalGamers[0].EnableSendVoice(gm, true);
                                        }
                                    }
                                }
                            }
                            break;
                        // Inserts or overwrites the sender's car, then mirrors the choice to the
                        // lobby screen when one is open.
                        case MessageTypes.CarSelect:
                            int selectedCar = _packetReader.ReadByte();
                            if (cars.ContainsKey(sender.Id))
                                cars[sender.Id] = ((CarType)selectedCar);
                            else
                                cars.Add(sender.Id, (CarType)selectedCar);
                            //Synch car selection with lobby state
                            if (Screens.LobbyGameState.LobbyInstance != null)
                                Screens.LobbyGameState.LobbyInstance.SetCar(sender.Id, (CarType)selectedCar);
                            break;
                        // Four bytes in fixed order: race style, laps, points, track. They are
                        // always read but used only when a lobby screen exists.
                        case MessageTypes.RaceInfo:
                            byte raceStyle = _packetReader.ReadByte();
                            byte laps = _packetReader.ReadByte();
                            byte points = _packetReader.ReadByte();
                            byte track = _packetReader.ReadByte();

                            if (Screens.LobbyGameState.LobbyInstance != null)
                                Screens.LobbyGameState.LobbyInstance.SetRaceInfo(raceStyle, laps, points, track);
                            break;
                        // A remote card score goes to the sender's ghost card component when poker
                        // components are registered.
                        case MessageTypes.CardScore:
                            int ghostScore = _packetReader.ReadInt32();
                            GhostCardComponent cardComponent;
                            if (CardComponents != null && CardComponents.TryGetValue(sender.Id, out cardComponent))
                                cardComponent.SetGhostScore(ghostScore);
                            break;
                    }
                }
        }
        /// <summary>
        /// Ids are network ids. The local gamer's id is skipped, the controller must be a
        /// GhostInputController or the cast throws, and a repeated id makes Add throw.
        /// </summary>
        public void Submit(int id, RaceDriverAbstractController controller)
        {
            if (id != LocalGamerID)
                GhostControllers.Add(id, (GhostInputController)controller);
        }

        /// <summary>
        /// Unlike the controller and weapon overloads, this one also registers the local gamer's
        /// id; a repeated id throws.
        /// </summary>
        public void Submit(int id, PositionReceiverComponent component)
        {
            PositionReceivers.Add(id, component);
        }

        /// <summary>
        /// Needs the poker-only dictionary, which OnSessionStarted creates only for poker races.
        /// </summary>
        public void Submit(int id, GhostCardComponent component)
        {
            CardComponents.Add(id, component);
        }

        public void Submit(int id, GhostWeaponComponent component)
        {
            if (id != LocalGamerID)
                GhostWeapons.Add(id, component);
        }

        /// <summary>
        /// Maps the local id to a network id, then looks up that id's car; either lookup throws
        /// when the key is missing.
        /// </summary>
        public CarType getCar(int localid)
        {
            return cars[LocalToNet[localid]];
        }

        /// <summary>
        /// Returns true only when a reply arrives after the gamer's count has reached zero, and
        /// removes the entry then. Starting at 10 with one ping sent on join, replies 1 to 10 each
        /// send another ping, so the eleventh reply returns true. Without a local gamer, nothing is
        /// sent and the count stays the same.
        /// </summary>
        private bool HandleDummyResponse(NetworkGamer sender)
        {
            if (DummyList.ContainsKey(sender.Id))
                if (DummyList[sender.Id] > 0)
                {
                    if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
                    {
                        _packetWriter.Write((byte)MessageTypes.DummySend);
                        LiveSessionManager._networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.Reliable, sender);
                        DummyList[sender.Id]--;
                    }
                }
                else
                {
                    DummyList.Remove(sender.Id);
                    return true;
                }
            else
                return false;
            return false;
        }

        /// <summary>
        /// Host-side counterpart of OnSessionJoined, for wide-area sessions only; it also reads
        /// LocalGamers[0].
        /// </summary>
        private void OnSessionCreated(object sender, System.EventArgs e)
        {
            if (GTAttack.Sessions.SessionManager.CurrentSession.SessionType == SessionType.WideAreaNetwork)
            {
                cars = new Dictionary<int, CarType>();
                Status = GameStatus.Lobby;
                isHost = true;
                sessionexists = true;
                GTAttack.Sessions.SessionManager.CurrentSession.PlayerJoined += new System.EventHandler<IdentifiedPlayerEventArgs>(OnPlayerJoined);
                GTAttack.Sessions.SessionManager.CurrentSession.PlayerLeft += new System.EventHandler<IdentifiedPlayerEventArgs>(OnPlayerLeft);
                LiveSessionManager._networkSession.GameStarted += new System.EventHandler<GameStartedEventArgs>(OnSessionStarted);
                NetWorkClock = 0;
                LiveSessionManager._networkSession.GamerJoined += new System.EventHandler<GamerJoinedEventArgs>(OnGamerJoined);
                LiveSessionManager._networkSession.GamerLeft += new System.EventHandler<GamerLeftEventArgs>(OnGamerLeft);
                LocalGamerID = LiveSessionManager._networkSession.LocalGamers[0].Id;
            }
        }

        #region NetListener Callbacks

        /// <summary>
        /// Acts only in Lobby. The host starts the ping exchange with each remote joiner, and every
        /// joiner, local ones included, gets Enzo as its default car; Add throws if the id already
        /// has a car.
        /// </summary>
        private void OnGamerJoined(object sender, GamerJoinedEventArgs e)
        {
            if (Status == GameStatus.Lobby)
            {
                if (isHost && sessionexists && !(e.Gamer.IsLocal))
                {
                    DummyList.Add(e.Gamer.Id, 10);
                    if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
                    {
                        _packetWriter.Write((byte)MessageTypes.DummySend);
                        LiveSessionManager._networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.Reliable, e.Gamer);

                    }
                }
                cars.Add(e.Gamer.Id, CarType.Enzo);
            }
        }

        /// <summary>
        /// If the host is gone while a track instance exists, that track is told to exit. Otherwise
        /// the Lobby case drops pending pings and the pre-race states recount players; during Race
        /// nothing else changes.
        /// </summary>
        private void OnGamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (Track1.Instance != null)
            {
                if (LiveSessionManager._networkSession.Host == null)
                {
                    Track1.Instance.NeedToExit = true;
                }
            }
            switch (Status)
            {
                case GameStatus.Lobby:
                    if (isHost && sessionexists && !(e.Gamer.IsLocal))
                        if (DummyList.ContainsKey(e.Gamer.Id))
                            DummyList.Remove(e.Gamer.Id);
                    break;
                case GameStatus.PreRace:
                    //Race hasn't started so No issues in terminating and updating the number of players
                    NumberOfPlayers = LiveSessionManager._networkSession.AllGamers.Count;
                    break;
                case GameStatus.LevelLoaded:
                    NumberOfPlayers = LiveSessionManager._networkSession.AllGamers.Count;
                    break;
            }
        }
        #endregion
        #endregion

        #region Implementation of IRenderableManager

        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        public void BeginFrameRendering(ISceneState scenestate)
        {
        }

        public void EndFrameRendering()
        {
        }

        /// <summary>
        /// Runs only while a session and its host exist. Packets are handled before the status
        /// switch, so state set by this frame's messages applies at once.
        /// </summary>
        public void Update(GameTime gametime)
        {
            if (sessionexists && LiveSessionManager._networkSession != null && LiveSessionManager._networkSession.Host != null)
            {
                // TimeSpan.Milliseconds is the millisecond component, so a 16.67 ms frame adds 16;
                // frames of a second or longer add only their sub-second part.
                NetWorkClock += gametime.ElapsedGameTime.Milliseconds;
                ListenIncoming();
                switch (Status)
                {
                    case GameStatus.Lobby:
                        break;
                    case GameStatus.PreRace:
                        break;
                    case GameStatus.LevelLoaded:
                        // One-time setup: the countdown is held at float.MaxValue until the start
                        // announcement, and a client tells the host its level is loaded.
                        if (firstLevelLoadedUpdate)
                        {
                            firstLevelLoadedUpdate = false;
                            trackmanager = (TrackManager)OwnerSceneInterface.GetManager(typeof(TrackManager), true);
                            trackmanager.GetReadyTimeDuration = float.MaxValue; //extremely large to ensure that is not 
                                                                                //until all remotes are ready
                            if (!isHost)
                            {
                                if (LiveSessionManager._networkSession.LocalGamers.Count > 0) //inform host that you are ready to race
                                {
                                    _packetWriter.Write((byte)MessageTypes.LevelLoaded);
                                    LiveSessionManager._networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.Reliable, LiveSessionManager._networkSession.Host);
                                }
                            }
                        }
                        if (isHost)
                        {
                            // The host waits for every other gamer's report; for example, with 4
                            // gamers in the session it waits for 3 LevelLoaded messages and then
                            // sends its clock once.
                            if (levelloadedmessagesreceived >= LiveSessionManager._networkSession.AllGamers.Count - 1 && !synchclocksent)
                            {
                                //synchronize clocks with all other players by sending them the time
                                synchclocksent = true;
                                foreach (NetworkGamer remotegamer in LiveSessionManager._networkSession.RemoteGamers)
                                {
                                    if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
                                    {
                                        _packetWriter.Write((byte)MessageTypes.SynchClockSend);
                                        _packetWriter.Write(NetWorkClock);
                                        LiveSessionManager._networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.Reliable, remotegamer);
                                    }
                                }
                            }
                        }
                        break;
                    // Each frame sends unreliable state to one remote gamer in turn; with 3
                    // remotes, frames go to 0, 1, 2, 0 and so on, so each remote gets every third
                    // frame.
                    case GameStatus.Race:
                        if (LiveSessionManager._networkSession.RemoteGamers.Count > 0)
                        {
                            updatecounter %= LiveSessionManager._networkSession.RemoteGamers.Count;
                            if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
                            {
                                // The state sent is that of logical player one's input and the
                                // last stored physics state.
                                PlayerInput input = GTAttack.Sessions.SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input;
                                _packetWriter.Write((byte)MessageTypes.PositionInputUpdate);//type of message
                                _packetWriter.Write((NetWorkClock));
                                _packetWriter.Write(input.ThumbSticks.LeftStick.X);
                                _packetWriter.Write(input.Triggers.LeftTrigger);
                                _packetWriter.Write(input.Triggers.RightTrigger);
                                _packetWriter.Write(World);
                                _packetWriter.Write(linearvelocity);
                                _packetWriter.Write(angularvelocity);

                                LiveSessionManager._networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.None, LiveSessionManager._networkSession.RemoteGamers[updatecounter++]);
                            }
                        }
                        // The host resends its clock after more than 2000 ms to limit drift;
                        // clients in Race adopt it without replying.
                        if(isHost)
                        {
                            timer += gametime.ElapsedGameTime.Milliseconds;
                            if (timer > 2000)
                            {
                                timer = 0;
                                foreach (NetworkGamer gm in LiveSessionManager._networkSession.RemoteGamers)
                                {
                                    if (LiveSessionManager._networkSession.LocalGamers.Count > 0)
                                    {
                                        _packetWriter.Write((byte)MessageTypes.SynchClockSend);
                                        _packetWriter.Write(NetWorkClock);
                                        LiveSessionManager._networkSession.LocalGamers[0].SendData(_packetWriter, SendDataOptions.Reliable, gm);
                                    }
                                }
                            }

                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps only the latest state; the next race frame sends whatever was stored last.
        /// </summary>
        public void UpdatePlayerPosition(Matrix world, Vector3 linear, Vector3 angular)
        {
            World = world;
            linearvelocity = linear;
            angularvelocity = angular;
        }
        #endregion

        #region IRenderableManager Members


        public Type ManagerType
        {
            get { return typeof(GamePlayNetworkManager); }
        }

        public int ManagerProcessOrder
        {
            get
            {
                return _ManagerProcessOrder;
            }
            set
            {
                _ManagerProcessOrder = value;
            }
        }
        /// <summary>
        /// Defaults to 100; the setter lets the owner change this manager's processing order.
        /// </summary>
        private int _ManagerProcessOrder = 100;
        #endregion

        #region ISceneInterfaceService Members

        public IGraphicsDeviceService GraphicsDeviceManager
        {
            get;
            private set;
        }

        public IManagerServiceProvider OwnerSceneInterface
        {
            get;
            private set;
        }

        public void Clear()
        {
        }

        #region IUnloadable Members

        /// <summary>
        /// Delegates to Clear, which does nothing.
        /// </summary>
        public void Unload()
        {
            Clear();
        }

        #endregion
        #endregion
    }
}

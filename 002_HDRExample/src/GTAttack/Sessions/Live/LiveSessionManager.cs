using System;
using System.Collections.Generic;
using GTAttack.Core;
using GTAttack.Input;
using GTAttack.Logic;
using GTAttack.Sessions.Local;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using SynapseGaming.LightingSystem.Core;

namespace GTAttack.Sessions.Live
{
    /// <summary>
    /// The game's session manager. It identifies the players at the pads (a pad with a signed-in
    /// profile gives a <see cref="LiveIdentifiedPlayer"/>, any other pad a
    /// <see cref="LocalIdentifiedPlayer"/>), follows profiles signing in and out, opens
    /// single-player sessions and LIVE sessions over an XNA NetworkSession, and updates that
    /// network session every frame. Session events are raised during the call that causes them;
    /// identification and sign-in changes are handled in Update.
    /// </summary>
    public class LiveSessionManager : ISessionManager, IUpdatableManager
    {
        /// <summary>
        /// The network session of the current LIVE session, or null.
        /// </summary>
        public static NetworkSession _networkSession;

        private readonly List<EventArgs> _profileChanges = new List<EventArgs>();
        private bool _identifying;

        /// <summary>
        /// Follows the profiles signing in and out from now on.
        /// </summary>
        public LiveSessionManager(Game game)
        {
            GraphicsDeviceManager = (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService));
            OwnerSceneInterface = Application.SunBurn;
            ManagerProcessOrder = 100;

            SignedInGamer.SignedIn += OnProfileChanged;
            SignedInGamer.SignedOut += OnProfileChanged;
        }

        public event EventHandler<IdentifiedPlayerEventArgs> PlayerLogin;
        public event EventHandler<IdentifiedPlayerEventArgs> PlayerLogoff;
        public event EventHandler PlayerIdentificationEnded;
        public event EventHandler SessionCreated;
        public event EventHandler SessionJoined;
        public event EventHandler SessionClosed;
        public event EventHandler<SessionsFoundEventArgs> SessionsFound;

        public Type ManagerType
        {
            get { return typeof(ISessionManager); }
        }

        public int ManagerProcessOrder { get; set; }
        public IGraphicsDeviceService GraphicsDeviceManager { get; private set; }
        public IManagerServiceProvider OwnerSceneInterface { get; private set; }

        public void BeginPlayerIdentification()
        {
            _identifying = true;
        }

        public void EndPlayerIdentification()
        {
            _identifying = false;
            PlayerIdentificationEnded?.Invoke(this, EventArgs.Empty);
        }

        public void CreateSinglePlayerSession()
        {
            SessionManager.CurrentSession = new LocalSession(SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One));
            SessionCreated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hosts a player match with player one's profile as the one local gamer.
        /// </summary>
        public void CreateWanSession(int maxGamers, SessionProperties properties)
        {
            _networkSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, maxGamers, 0,
                                                    LiveSessionProperties.ConvertToLiveSessionProperties(properties));
            SessionManager.CurrentSession = new LiveSession(_networkSession, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One));
            SessionCreated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Looks for player matches; the game only ever looks for LIVE sessions, so sessionType
        /// is not read.
        /// </summary>
        public void FindSessions(SessionType sessionType, byte maxLocalGamers, SessionProperties properties)
        {
            List<AvailableSession> sessions = new List<AvailableSession>();
            foreach (AvailableNetworkSession found in NetworkSession.Find(NetworkSessionType.PlayerMatch, maxLocalGamers,
                                                                          LiveSessionProperties.ConvertToLiveSessionProperties(properties)))
            {
                sessions.Add(new LiveAvailableSession(found));
            }
            SessionsFound?.Invoke(this, new SessionsFoundEventArgs(sessions));
        }

        public void JoinSession(AvailableSession session)
        {
            _networkSession = NetworkSession.Join(((LiveAvailableSession)session).AvailableNetworkSession);
            SessionManager.CurrentSession = new LiveSession(_networkSession, SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One));
            SessionJoined?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// CurrentSession is null when SessionClosed is raised, so a handler may open the next
        /// session; the network session is still there for handlers to unhook from and is left
        /// (disposed) after them.
        /// </summary>
        public void CloseSession()
        {
            if (SessionManager.CurrentSession == null)
            {
                return;
            }

            SessionManager.CurrentSession = null;
            SessionClosed?.Invoke(this, EventArgs.Empty);

            if (_networkSession != null)
            {
                _networkSession.Dispose();
                _networkSession = null;
            }
        }

        /// <summary>
        /// Applies the sign-in changes, identifies the pads pressing Start while identification
        /// runs, then updates the network session (its packets and events).
        /// </summary>
        public void Update(GameTime gameTime)
        {
            ApplyProfileChanges();

            for (int pad = 0; pad < 4 && _identifying; pad++)
            {
                PlayerInput input = Application.Input.PlayerInputs[pad];
                if (input.Buttons.Start.IsPressed && !SessionManager.LocalPlayers.ContainsKey(input.PlayerIndex))
                {
                    SignedInGamer gamer = SignedInGamer.SignedInGamers[input.PlayerIndex];
                    Identify(gamer != null ? new LiveIdentifiedPlayer(gamer, input) : (IdentifiedPlayer)new LocalIdentifiedPlayer(input),
                             NextLogicalPlayerIndex());
                }
            }

            if (_networkSession != null)
            {
                _networkSession.Update();
            }
        }

        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        /// <summary>
        /// Players and sessions outlive the scene, so clearing it keeps them.
        /// </summary>
        public void Clear()
        {
        }

        /// <summary>
        /// Stops following the profiles and leaves the network session.
        /// </summary>
        public void Unload()
        {
            SignedInGamer.SignedIn -= OnProfileChanged;
            SignedInGamer.SignedOut -= OnProfileChanged;

            if (_networkSession != null)
            {
                _networkSession.Dispose();
                _networkSession = null;
            }
        }

        /// <summary>
        /// The change is kept for the next Update.
        /// </summary>
        private void OnProfileChanged(object sender, EventArgs e)
        {
            _profileChanges.Add(e);
        }

        /// <summary>
        /// A profile signing out ends its player (PlayerLogoff). A profile signing in while player
        /// one plays and identification is not running is a new sign-in: its pad's player becomes
        /// (or joins as) a LiveIdentifiedPlayer (PlayerLogin). Other sign-ins wait for the pad to
        /// press Start.
        /// </summary>
        private void ApplyProfileChanges()
        {
            EventArgs[] changes = _profileChanges.ToArray();
            _profileChanges.Clear();

            foreach (EventArgs change in changes)
            {
                SignedOutEventArgs signedOut = change as SignedOutEventArgs;
                if (signedOut != null)
                {
                    IdentifiedPlayer player;
                    if (SessionManager.LocalPlayers.TryGetValue(signedOut.Gamer.PlayerIndex, out player) &&
                        player is LiveIdentifiedPlayer && ((LiveIdentifiedPlayer)player).Gamer == signedOut.Gamer)
                    {
                        SessionManager.LocalPlayers.Remove(signedOut.Gamer.PlayerIndex);
                        PlayerLogoff?.Invoke(this, new IdentifiedPlayerEventArgs(player));
                    }
                }
                else if (!_identifying && SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One) != null)
                {
                    SignedInGamer gamer = ((SignedInEventArgs)change).Gamer;
                    IdentifiedPlayer player;
                    bool known = SessionManager.LocalPlayers.TryGetValue(gamer.PlayerIndex, out player);
                    Identify(new LiveIdentifiedPlayer(gamer, Application.Input.PlayerInputs[(int)gamer.PlayerIndex]),
                             known ? player.LogicalPlayerIndex : NextLogicalPlayerIndex());
                }
            }
        }

        private void Identify(IdentifiedPlayer player, LogicalPlayerIndex logicalPlayerIndex)
        {
            player.LogicalPlayerIndex = logicalPlayerIndex;
            SessionManager.LocalPlayers[player.Input.PlayerIndex] = player;
            PlayerLogin?.Invoke(this, new IdentifiedPlayerEventArgs(player));
        }

        /// <summary>
        /// The first logical place no identified player holds.
        /// </summary>
        private static LogicalPlayerIndex NextLogicalPlayerIndex()
        {
            LogicalPlayerIndex index = LogicalPlayerIndex.One;
            while (SessionManager.GetIdentifiedPlayer(index) != null)
            {
                index++;
            }
            return index;
        }
    }
}

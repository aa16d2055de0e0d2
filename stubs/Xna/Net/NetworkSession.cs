// Stand-in for XNA's NetworkSession (Microsoft.Xna.Framework.Net): network sessions inside one
// process. Create hosts a session, Find lists the open ones, Join takes part in one; each
// NetworkSession has its own local gamers and sees the others' gamers as remote gamers. Packets
// and events reach a NetworkSession at its Update. When the host leaves, the session ends.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSession : IDisposable
    {
        private readonly HostedSession _hosted;
        private readonly List<NetworkGamer> _allGamers = new List<NetworkGamer>();
        private readonly List<LocalNetworkGamer> _localGamers = new List<LocalNetworkGamer>();
        private readonly List<NetworkGamer> _remoteGamers = new List<NetworkGamer>();
        private readonly List<Action> _pendingEvents = new List<Action>();

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;

        /// <summary>
        /// Every gamer of the session, in the order they joined.
        /// </summary>
        public GamerCollection<NetworkGamer> AllGamers { get; private set; }

        /// <summary>
        /// The gamers playing on this NetworkSession.
        /// </summary>
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }

        /// <summary>
        /// The gamers of the other NetworkSessions taking part.
        /// </summary>
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }

        /// <summary>
        /// True on the NetworkSession that created the session.
        /// </summary>
        public bool IsHost
        {
            get { return _hosted.Host == this; }
        }

        /// <summary>
        /// The host's first gamer; null once the host has left.
        /// </summary>
        public NetworkGamer Host
        {
            get { return _hosted.Host == null ? null : FindGamer(_hosted.Host._localGamers[0]); }
        }

        /// <summary>
        /// True when every gamer of the session is ready.
        /// </summary>
        public bool IsEveryoneReady
        {
            get { return _allGamers.TrueForAll(gamer => gamer.IsReady); }
        }

        public NetworkSessionState SessionState
        {
            get { return _hosted.State; }
        }

        /// <summary>
        /// Takes part in the session with the profiles as local gamers; every gamer already there
        /// and every new one is announced (GamerJoined) at the next Update.
        /// </summary>
        private NetworkSession(HostedSession hosted, IEnumerable<SignedInGamer> localGamers)
        {
            _hosted = hosted;
            AllGamers = new GamerCollection<NetworkGamer>(_allGamers);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(_localGamers);
            RemoteGamers = new GamerCollection<NetworkGamer>(_remoteGamers);

            foreach (NetworkSession member in hosted.Members)
            {
                foreach (LocalNetworkGamer gamer in member._localGamers)
                {
                    AddGamer(new NetworkGamer(this, gamer));
                }
            }
            foreach (SignedInGamer signedInGamer in localGamers)
            {
                LocalNetworkGamer gamer = new LocalNetworkGamer(this, hosted.NextId(), signedInGamer);
                _localGamers.Add(gamer);
                AddGamer(gamer);
                foreach (NetworkSession member in hosted.Members)
                {
                    member.AddGamer(new NetworkGamer(member, gamer));
                }
            }
            hosted.Members.Add(this);
        }

        /// <summary>
        /// Hosts a new session with the first signed-in profiles as local gamers.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            return Create(sessionType, SignedInGamer.SignedInGamers.Take(maxLocalGamers), maxGamers, privateGamerSlots, sessionProperties);
        }

        /// <summary>
        /// Hosts a new session with the profiles as local gamers.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            HostedSession hosted = new HostedSession(sessionType, maxGamers, privateGamerSlots, sessionProperties ?? new NetworkSessionProperties());
            NetworkSession session = new NetworkSession(hosted, localGamers);
            hosted.Host = session;
            HostedSession.Open.Add(hosted);
            return session;
        }

        /// <summary>
        /// Lists the sessions the first signed-in profiles (up to maxLocalGamers) may join.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            return Find(sessionType, SignedInGamer.SignedInGamers.Take(maxLocalGamers), searchProperties);
        }

        /// <summary>
        /// Lists the sessions of the type, still in their lobby, with room for the profiles and
        /// whose properties match every property the search sets; joining one plays the profiles.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
        {
            List<SignedInGamer> gamers = localGamers.ToList();
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            foreach (HostedSession hosted in HostedSession.Open)
            {
                AvailableNetworkSession available = new AvailableNetworkSession(hosted, gamers);
                if (hosted.SessionType == sessionType && hosted.State == NetworkSessionState.Lobby &&
                    available.OpenPublicGamerSlots >= gamers.Count && hosted.Matches(searchProperties))
                {
                    found.Add(available);
                }
            }
            return new AvailableNetworkSessionCollection(found);
        }

        /// <summary>
        /// Takes part in a session that Find returned.
        /// </summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            return new NetworkSession(availableSession.Hosted, availableSession.LocalGamers);
        }

        /// <summary>
        /// Makes the packets sent to the local gamers available and raises the events that
        /// happened since the last Update.
        /// </summary>
        public void Update()
        {
            foreach (LocalNetworkGamer gamer in _localGamers)
            {
                gamer.Deliver();
            }

            List<Action> events = new List<Action>(_pendingEvents);
            _pendingEvents.Clear();
            foreach (Action raise in events)
            {
                raise();
            }
        }

        /// <summary>
        /// Moves the session to Playing; every NetworkSession gets GameStarted.
        /// </summary>
        public void StartGame()
        {
            _hosted.State = NetworkSessionState.Playing;
            foreach (NetworkSession member in _hosted.Members)
            {
                member._pendingEvents.Add(() => member.GameStarted?.Invoke(member, new GameStartedEventArgs()));
            }
        }

        /// <summary>
        /// Leaves the session: the others get GamerLeft for its gamers; when the host leaves, the
        /// session ends.
        /// </summary>
        public void Dispose()
        {
            _hosted.Members.Remove(this);
            bool hostLeft = _hosted.Host == this;
            if (hostLeft)
            {
                _hosted.Host = null;
                _hosted.State = NetworkSessionState.Ended;
            }

            foreach (NetworkSession member in _hosted.Members)
            {
                foreach (NetworkGamer gamer in member._remoteGamers.FindAll(gamer => gamer.Origin.Session == this))
                {
                    member._allGamers.Remove(gamer);
                    member._remoteGamers.Remove(gamer);
                    member._pendingEvents.Add(() => member.GamerLeft?.Invoke(member, new GamerLeftEventArgs(gamer)));
                }
            }

            if (hostLeft || _hosted.Members.Count == 0)
            {
                HostedSession.Open.Remove(_hosted);
            }
        }

        /// <summary>
        /// This NetworkSession's view of a gamer, or null if the gamer is not in the session.
        /// </summary>
        internal NetworkGamer FindGamer(LocalNetworkGamer origin)
        {
            return _allGamers.Find(gamer => gamer.Origin == origin);
        }

        private void AddGamer(NetworkGamer gamer)
        {
            _allGamers.Add(gamer);
            if (!gamer.IsLocal)
            {
                _remoteGamers.Add(gamer);
            }
            _pendingEvents.Add(() => GamerJoined?.Invoke(this, new GamerJoinedEventArgs(gamer)));
        }
    }
}

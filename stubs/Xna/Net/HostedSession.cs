// Part of the stand-in for XNA's network sessions (Microsoft.Xna.Framework.Net): one session as
// this process hosts it, shared by the NetworkSession objects (host and joiners) taking part.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A session living in this process: its settings, state and the NetworkSessions taking part.
    /// </summary>
    internal class HostedSession
    {
        /// <summary>
        /// The sessions that have not ended; Find searches these.
        /// </summary>
        public static readonly List<HostedSession> Open = new List<HostedSession>();

        private byte _nextId;

        public NetworkSessionType SessionType { get; private set; }
        public int MaxGamers { get; private set; }
        public int PrivateGamerSlots { get; private set; }
        public NetworkSessionProperties Properties { get; private set; }
        public NetworkSessionState State { get; set; }

        /// <summary>
        /// The host's NetworkSession; null once the host has left.
        /// </summary>
        public NetworkSession Host { get; set; }

        /// <summary>
        /// The NetworkSession of everyone taking part, in the order they came.
        /// </summary>
        public List<NetworkSession> Members { get; private set; }

        public int GamerCount
        {
            get
            {
                int count = 0;
                foreach (NetworkSession member in Members)
                {
                    count += member.LocalGamers.Count;
                }
                return count;
            }
        }

        public HostedSession(NetworkSessionType sessionType, int maxGamers, int privateGamerSlots, NetworkSessionProperties properties)
        {
            SessionType = sessionType;
            MaxGamers = maxGamers;
            PrivateGamerSlots = privateGamerSlots;
            Properties = properties;
            State = NetworkSessionState.Lobby;
            Members = new List<NetworkSession>();
        }

        /// <summary>
        /// A gamer id not yet used in this session.
        /// </summary>
        public byte NextId()
        {
            return _nextId++;
        }

        /// <summary>
        /// True when every property the search sets has the same value here.
        /// </summary>
        public bool Matches(NetworkSessionProperties search)
        {
            if (search == null)
            {
                return true;
            }
            for (int i = 0; i < search.Count; i++)
            {
                if (search[i].HasValue && search[i] != Properties[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}

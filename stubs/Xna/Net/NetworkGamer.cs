// Stand-in for XNA's NetworkGamer (Microsoft.Xna.Framework.Net): a gamer of a session as one
// NetworkSession sees it. Each gamer is a LocalNetworkGamer in its own NetworkSession and a
// NetworkGamer in the others; all views share the id, gamertag and ready flag.
using System;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        private bool _isReady;

        /// <summary>
        /// The NetworkSession this view belongs to.
        /// </summary>
        public NetworkSession Session { get; private set; }

        /// <summary>
        /// The id of the gamer, unique in the session.
        /// </summary>
        public byte Id { get; private set; }

        /// <summary>
        /// The gamer as its own NetworkSession holds it.
        /// </summary>
        internal LocalNetworkGamer Origin { get; private set; }

        /// <summary>
        /// True when the gamer plays on this NetworkSession.
        /// </summary>
        public bool IsLocal
        {
            get { return Origin.Session == Session; }
        }

        /// <summary>
        /// Whether the gamer is ready to start; every view sees the same value.
        /// </summary>
        public bool IsReady
        {
            get { return ((NetworkGamer)Origin)._isReady; }
            set { ((NetworkGamer)Origin)._isReady = value; }
        }

        /// <summary>
        /// Inside one process packets take no time.
        /// </summary>
        public TimeSpan RoundtripTime
        {
            get { return TimeSpan.Zero; }
        }

        /// <summary>
        /// Creates a gamer of its own session (a LocalNetworkGamer).
        /// </summary>
        internal NetworkGamer(NetworkSession session, byte id, string gamertag)
            : base(gamertag)
        {
            Session = session;
            Id = id;
            Origin = (LocalNetworkGamer)this;
        }

        /// <summary>
        /// Creates the view, in another session, of a gamer.
        /// </summary>
        internal NetworkGamer(NetworkSession session, LocalNetworkGamer origin)
            : base(origin.Gamertag)
        {
            Session = session;
            Id = origin.Id;
            Origin = origin;
        }
    }
}

using System;
using Microsoft.Xna.Framework.Net;

namespace GTAttack.Sessions.Live
{
    /// <summary>
    /// A LIVE session over an XNA NetworkSession, with player one as its one local gamer.
    /// </summary>
    public class LiveSession : ISession
    {
        private readonly NetworkSession _networkSession;

        internal LiveSession(NetworkSession networkSession, IdentifiedPlayer playerOne)
        {
            _networkSession = networkSession;
            PlayerOne = playerOne;
            networkSession.GamerJoined += OnGamerJoined;
            networkSession.GamerLeft += OnGamerLeft;
        }

        public event EventHandler<IdentifiedPlayerEventArgs> PlayerJoined;
        public event EventHandler<IdentifiedPlayerEventArgs> PlayerLeft;

        public IdentifiedPlayer PlayerOne { get; private set; }

        public SessionType SessionType
        {
            get { return SessionType.WideAreaNetwork; }
        }

        /// <summary>
        /// Starts the network game; every gamer's session raises GameStarted at its next Update.
        /// </summary>
        public void StartSession()
        {
            _networkSession.StartGame();
        }

        private void OnGamerJoined(object sender, GamerJoinedEventArgs e)
        {
            if (e.Gamer.IsLocal)
            {
                PlayerJoined?.Invoke(this, new IdentifiedPlayerEventArgs(PlayerOne));
            }
        }

        private void OnGamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (e.Gamer.IsLocal)
            {
                PlayerLeft?.Invoke(this, new IdentifiedPlayerEventArgs(PlayerOne));
            }
        }
    }
}

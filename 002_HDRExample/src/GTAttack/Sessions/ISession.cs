using System;

namespace GTAttack.Sessions
{
    /// <summary>
    /// A session opened by the session manager: a single-player session or a LIVE session.
    /// </summary>
    public interface ISession
    {
        /// <summary>
        /// An identified player of this machine joined the session.
        /// </summary>
        event EventHandler<IdentifiedPlayerEventArgs> PlayerJoined;

        /// <summary>
        /// An identified player of this machine left the session.
        /// </summary>
        event EventHandler<IdentifiedPlayerEventArgs> PlayerLeft;

        /// <summary>
        /// Player one at the time the session was opened.
        /// </summary>
        IdentifiedPlayer PlayerOne { get; }

        SessionType SessionType { get; }

        /// <summary>
        /// Starts the game of the session.
        /// </summary>
        void StartSession();
    }
}

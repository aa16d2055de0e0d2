using System;

namespace GTAttack.Sessions.Local
{
    /// <summary>
    /// A session played on this machine only (quick race, split screen, career): no network, so
    /// there is nothing to start and nobody joins or leaves it.
    /// </summary>
    public class LocalSession : ISession
    {
        internal LocalSession(IdentifiedPlayer playerOne)
        {
            PlayerOne = playerOne;
        }

        public event EventHandler<IdentifiedPlayerEventArgs> PlayerJoined
        {
            add { }
            remove { }
        }

        public event EventHandler<IdentifiedPlayerEventArgs> PlayerLeft
        {
            add { }
            remove { }
        }

        public IdentifiedPlayer PlayerOne { get; private set; }

        public SessionType SessionType
        {
            get { return SessionType.SinglePlayer; }
        }

        /// <summary>
        /// The race starts as soon as its state runs; a local session has no lobby to leave.
        /// </summary>
        public void StartSession()
        {
        }
    }
}

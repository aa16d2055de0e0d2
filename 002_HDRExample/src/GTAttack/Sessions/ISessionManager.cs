using System;

namespace GTAttack.Sessions
{
    /// <summary>
    /// Identifies the players at the pads, follows their profiles signing in and out, and opens
    /// and closes the sessions they play in. The current session and the identified players are
    /// read through <see cref="SessionManager"/>.
    /// </summary>
    public interface ISessionManager
    {
        /// <summary>
        /// A player was identified: a pad pressed Start while identification runs, or a profile
        /// signed in on a pad while player one plays and identification does not run.
        /// </summary>
        event EventHandler<IdentifiedPlayerEventArgs> PlayerLogin;

        /// <summary>
        /// The profile of an identified player signed out; the player is no longer identified.
        /// </summary>
        event EventHandler<IdentifiedPlayerEventArgs> PlayerLogoff;

        event EventHandler PlayerIdentificationEnded;
        event EventHandler SessionCreated;
        event EventHandler SessionJoined;
        event EventHandler SessionClosed;
        event EventHandler<SessionsFoundEventArgs> SessionsFound;

        /// <summary>
        /// From now on, each pad that presses Start becomes an identified player, the first one
        /// LogicalPlayerIndex.One, and PlayerLogin is raised for it.
        /// </summary>
        void BeginPlayerIdentification();

        /// <summary>
        /// Stops identifying players and raises PlayerIdentificationEnded.
        /// </summary>
        void EndPlayerIdentification();

        /// <summary>
        /// Opens a session on this machine for player one and raises SessionCreated.
        /// </summary>
        void CreateSinglePlayerSession();

        /// <summary>
        /// Hosts a LIVE session for player one and raises SessionCreated.
        /// </summary>
        void CreateWanSession(int maxGamers, SessionProperties properties);

        /// <summary>
        /// Looks for open sessions and raises SessionsFound with them (possibly none).
        /// </summary>
        void FindSessions(SessionType sessionType, byte maxLocalGamers, SessionProperties properties);

        /// <summary>
        /// Takes part in a session that SessionsFound offered and raises SessionJoined.
        /// </summary>
        void JoinSession(AvailableSession session);

        /// <summary>
        /// Ends the current session and raises SessionClosed; does nothing without one.
        /// </summary>
        void CloseSession();
    }
}

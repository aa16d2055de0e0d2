/*
 * Wraps an XNA AvailableNetworkSession that LiveSessionManager.FindSessions wraps for each result
 * of NetworkSession.Find, so the game's session list can show it through the AvailableSession
 * members. JoinSession casts the chosen session back to this type and joins its
 * AvailableNetworkSession. Each property reads straight from the wrapped session on every call and
 * keeps no copy.
 */
using System;
using Microsoft.Xna.Framework.Net;

namespace GTAttack.Sessions.Live
{
    /// <summary>
    /// A LIVE session found by a search, as it was when found.
    /// </summary>
    public class LiveAvailableSession : AvailableSession
    {
        /// <summary>
        /// Internal, so code in this assembly, such as FindSessions, wraps the found sessions.
        /// </summary>
        internal LiveAvailableSession(AvailableNetworkSession availableNetworkSession)
        {
            AvailableNetworkSession = availableNetworkSession;
        }

        /// <summary>
        /// The XNA session to join.
        /// </summary>
        internal AvailableNetworkSession AvailableNetworkSession { get; private set; }

        public override int CurrentGamerCount
        {
            get { return AvailableNetworkSession.CurrentGamerCount; }
        }

        public override string HostName
        {
            get { return AvailableNetworkSession.HostGamertag; }
        }

        public override int OpenPrivateSlots
        {
            get { return AvailableNetworkSession.OpenPrivateGamerSlots; }
        }

        public override int OpenPublicSlots
        {
            get { return AvailableNetworkSession.OpenPublicGamerSlots; }
        }

        /// <summary>
        /// Converted back into the game's SessionProperties on every read, so callers see the same
        /// form they searched with, not XNA's.
        /// </summary>
        public override SessionProperties Properties
        {
            get { return LiveSessionProperties.ConvertFromLiveSessionProperties(AvailableNetworkSession.SessionProperties); }
        }

        /// <summary>
        /// This and the three timing and bandwidth values below come from the wrapped session's
        /// QualityOfService.
        /// </summary>
        public override TimeSpan AverageRoundtripTime
        {
            get { return AvailableNetworkSession.QualityOfService.AverageRoundtripTime; }
        }

        public override int BytesPerSecondDownstream
        {
            get { return AvailableNetworkSession.QualityOfService.BytesPerSecondDownstream; }
        }

        public override int BytesPerSecondUpstream
        {
            get { return AvailableNetworkSession.QualityOfService.BytesPerSecondUpstream; }
        }

        public override TimeSpan MinimumRoundtripTime
        {
            get { return AvailableNetworkSession.QualityOfService.MinimumRoundtripTime; }
        }
    }
}

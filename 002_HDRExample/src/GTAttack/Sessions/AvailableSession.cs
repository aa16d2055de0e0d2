/*
 * Abstract view of a joinable session: host, gamer count, open private and public slots,
 * properties, and link quality as roundtrip times and byte rates. Subclasses supply every value.
 */
using System;

namespace GTAttack.Sessions
{
    public abstract class AvailableSession
    {
        public abstract int CurrentGamerCount { get; }
        public abstract string HostName { get; }
        public abstract int OpenPrivateSlots { get; }
        public abstract int OpenPublicSlots { get; }
        public abstract SessionProperties Properties { get; }

        public abstract TimeSpan AverageRoundtripTime { get; }
        public abstract int BytesPerSecondDownstream { get; }
        public abstract int BytesPerSecondUpstream { get; }
        public abstract TimeSpan MinimumRoundtripTime { get; }

        protected AvailableSession()
        {
        }

    }
}

// Stand-in for XNA's NetworkSessionEndedEventArgs (Microsoft.Xna.Framework.Net).
using System;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndReason EndReason { get; private set; }

        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason)
        {
            EndReason = endReason;
        }
    }
}

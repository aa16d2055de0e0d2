// Stand-in for XNA's GamerLeftEventArgs (Microsoft.Xna.Framework.Net).
using System;

namespace Microsoft.Xna.Framework.Net
{
    public class GamerLeftEventArgs : EventArgs
    {
        public NetworkGamer Gamer { get; private set; }

        public GamerLeftEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }
    }
}

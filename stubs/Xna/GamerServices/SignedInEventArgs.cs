// Stand-in for XNA's SignedInEventArgs (Microsoft.Xna.Framework.GamerServices).
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInEventArgs : EventArgs
    {
        /// <summary>
        /// The profile that signed in.
        /// </summary>
        public SignedInGamer Gamer { get; private set; }

        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }
}

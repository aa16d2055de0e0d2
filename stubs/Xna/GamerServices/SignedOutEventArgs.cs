// Stand-in for XNA's SignedOutEventArgs (Microsoft.Xna.Framework.GamerServices).
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedOutEventArgs : EventArgs
    {
        /// <summary>
        /// The profile that signed out.
        /// </summary>
        public SignedInGamer Gamer { get; private set; }

        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }
}

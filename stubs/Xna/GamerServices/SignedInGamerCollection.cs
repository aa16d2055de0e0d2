// Stand-in for XNA's SignedInGamerCollection (Microsoft.Xna.Framework.GamerServices): the
// signed-in profiles, also found by controller.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        /// <summary>
        /// The profile signed in on the controller, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex playerIndex]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == playerIndex)
                    {
                        return gamer;
                    }
                }
                return null;
            }
        }
    }
}

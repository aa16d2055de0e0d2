// Stand-in for XNA's GamerCollection<T> (Microsoft.Xna.Framework.GamerServices): a read-only view
// of a list of gamers that its owner keeps up to date.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }
}

// Stand-in for XNA's AvailableNetworkSessionCollection (Microsoft.Xna.Framework.Net): the sessions
// NetworkSession.Find returned.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }
    }
}

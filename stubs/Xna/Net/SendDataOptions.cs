// Stand-in for XNA's SendDataOptions (Microsoft.Xna.Framework.Net). Inside one process every
// packet arrives, in order, whatever the option.
using System;

namespace Microsoft.Xna.Framework.Net
{
    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = Reliable | InOrder
    }
}

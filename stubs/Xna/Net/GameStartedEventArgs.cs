// Stand-in for XNA's GameStartedEventArgs (Microsoft.Xna.Framework.Net).
using System;

namespace Microsoft.Xna.Framework.Net
{
    public class GameStartedEventArgs : EventArgs
    {
    }
}

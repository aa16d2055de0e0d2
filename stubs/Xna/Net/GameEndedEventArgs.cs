// Stand-in for XNA's GameEndedEventArgs (Microsoft.Xna.Framework.Net).
using System;

namespace Microsoft.Xna.Framework.Net
{
    public class GameEndedEventArgs : EventArgs
    {
    }
}

// Stand-in for XNA's NetworkSessionState (Microsoft.Xna.Framework.Net).
namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionState
    {
        Lobby,
        Playing,
        Ended
    }
}

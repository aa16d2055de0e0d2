// Stand-in for XNA's NetworkSessionType (Microsoft.Xna.Framework.Net).
namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        PlayerMatch
    }
}

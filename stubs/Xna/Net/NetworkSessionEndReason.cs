// Stand-in for XNA's NetworkSessionEndReason (Microsoft.Xna.Framework.Net).
namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionEndReason
    {
        ClientSignedOut,
        HostEndedSession,
        RemovedByHost,
        Disconnected
    }
}

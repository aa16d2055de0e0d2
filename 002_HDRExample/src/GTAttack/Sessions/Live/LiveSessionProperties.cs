/*
 * Copies session properties between the game's SessionProperties and the XNA
 * NetworkSessionProperties, in both directions. Each call builds a new target and copies entries
 * by position, from index 0 up to the source's Count. A null source yields null.
 */
#region Using Statements
using Microsoft.Xna.Framework.Net;
#endregion

namespace GTAttack.Sessions.Live
{
    /// <summary>
    /// Class for translating game <see cref="SessionProperties"/> to XBox Live specific <see cref="NetworkSessionProperties"/>.
    /// </summary>
    public class LiveSessionProperties
    {
        internal static NetworkSessionProperties ConvertToLiveSessionProperties(SessionProperties sessionProperties)
        {
            if (sessionProperties == null) return null;

            var networkSessionProperties = new NetworkSessionProperties();

            // Slot i of the source lands in slot i of the target, so the target must accept every
            // index below the source's Count.
            for (int i = 0; i < sessionProperties.Count; i++)
            {
                networkSessionProperties[i] = sessionProperties[i];
            }

            return networkSessionProperties;
        }

        internal static SessionProperties ConvertFromLiveSessionProperties(NetworkSessionProperties networkSessionProperties)
        {
            if (networkSessionProperties == null) return null;

            var sessionProperties = new SessionProperties();

            for (int i = 0; i < networkSessionProperties.Count; i++)
            {
                sessionProperties[i] = networkSessionProperties[i];
            }

            return sessionProperties;
        }
    }
}

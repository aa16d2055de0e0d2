// Stand-in for XNA's AvailableNetworkSession (Microsoft.Xna.Framework.Net): a session found by
// NetworkSession.Find, as it was when found.
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class AvailableNetworkSession
    {
        internal HostedSession Hosted { get; private set; }
        /// <summary>
        /// The profiles the search was for; joining plays them.
        /// </summary>
        internal IList<SignedInGamer> LocalGamers { get; private set; }

        public int CurrentGamerCount { get; private set; }
        public string HostGamertag { get; private set; }
        public int OpenPrivateGamerSlots { get; private set; }
        public int OpenPublicGamerSlots { get; private set; }
        public NetworkSessionProperties SessionProperties { get; private set; }
        public QualityOfService QualityOfService { get; private set; }

        internal AvailableNetworkSession(HostedSession hosted, IList<SignedInGamer> localGamers)
        {
            Hosted = hosted;
            LocalGamers = localGamers;
            CurrentGamerCount = hosted.GamerCount;
            HostGamertag = hosted.Host.LocalGamers[0].Gamertag;
            // Every private slot counts as open in this stub, filled or not, while XNA counts only
            // the private slots no gamer holds.
            OpenPrivateGamerSlots = hosted.PrivateGamerSlots;
            OpenPublicGamerSlots = System.Math.Max(0, hosted.MaxGamers - hosted.PrivateGamerSlots - CurrentGamerCount);
            SessionProperties = hosted.Properties;
            QualityOfService = new QualityOfService();
        }
    }
}

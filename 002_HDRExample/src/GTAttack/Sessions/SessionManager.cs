using System.Collections.Generic;
using GTAttack.Logic;
using Microsoft.Xna.Framework;

namespace GTAttack.Sessions
{
    /// <summary>
    /// The identified players and the current session, as the session manager keeps them.
    /// </summary>
    public static class SessionManager
    {
        /// <summary>
        /// The identified players of this machine, by the pad they play with.
        /// </summary>
        public static IDictionary<PlayerIndex, IdentifiedPlayer> LocalPlayers { get; } = new Dictionary<PlayerIndex, IdentifiedPlayer>();

        /// <summary>
        /// The open session, or null.
        /// </summary>
        public static ISession CurrentSession { get; internal set; }

        /// <summary>
        /// The identified player at that logical place, or null.
        /// </summary>
        public static IdentifiedPlayer GetIdentifiedPlayer(LogicalPlayerIndex index)
        {
            foreach (IdentifiedPlayer player in LocalPlayers.Values)
            {
                if (player.LogicalPlayerIndex == index)
                {
                    return player;
                }
            }
            return null;
        }
    }
}

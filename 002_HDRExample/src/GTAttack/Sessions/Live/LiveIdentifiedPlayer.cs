using GTAttack.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace GTAttack.Sessions.Live
{
    /// <summary>
    /// A player whose pad has a signed-in profile.
    /// </summary>
    public class LiveIdentifiedPlayer : IdentifiedPlayer
    {
        internal LiveIdentifiedPlayer(SignedInGamer gamer, PlayerInput playerInput)
            : base(playerInput)
        {
            Gamer = gamer;
            DisplayName = gamer.Gamertag;
        }

        /// <summary>
        /// The signed-in profile.
        /// </summary>
        public SignedInGamer Gamer { get; private set; }
    }
}

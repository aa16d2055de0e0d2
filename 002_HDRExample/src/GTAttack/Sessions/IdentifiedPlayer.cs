using GTAttack.Input;
using GTAttack.Logic;

namespace GTAttack.Sessions
{
    /// <summary>
    /// A player of this machine, known by the pad it plays with and the logical place it was
    /// given when identified.
    /// </summary>
    public abstract class IdentifiedPlayer
    {
        protected IdentifiedPlayer(PlayerInput input)
        {
            Input = input;
        }

        /// <summary>
        /// The input of the player's pad.
        /// </summary>
        public PlayerInput Input { get; private set; }

        /// <summary>
        /// Set by the session manager when the player is identified.
        /// </summary>
        public LogicalPlayerIndex LogicalPlayerIndex { get; internal set; }

        public string UniqueId { get; protected set; }
        public string DisplayName { get; protected set; }
        public bool IsHost { get; protected set; }
    }
}

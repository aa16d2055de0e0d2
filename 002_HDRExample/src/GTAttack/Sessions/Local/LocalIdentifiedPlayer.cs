using System;
using GTAttack.Input;
using Indiefreaks.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using SynapseGaming.LightingSystem.Editor;

namespace GTAttack.Sessions.Local
{
    public class LocalIdentifiedPlayer : IdentifiedPlayer
    {
        /// <summary>
        /// Creates a local player from its input
        /// </summary>
        /// <param name="playerInput">
        /// A <see cref="PlayerInput"/>
        /// </param>
        internal LocalIdentifiedPlayer(PlayerInput playerInput)
            : base(playerInput)
        {
            // The controller slot doubles as the identity, so each slot yields one distinct local
            // player.
            UniqueId = playerInput.PlayerIndex.ToString();
            // The input is dereferenced on the line above, so this is true whenever construction
            // gets this far.
            IsHost = (playerInput != null);

            DisplayName = Enum.GetName(typeof (PlayerIndex), playerInput.PlayerIndex);
        }
    }
}

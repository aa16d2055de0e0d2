using System;
using GTAttack.Extensions;
using GTAttack.Input;
using GTAttack.Sessions.Multiplayer;
using Indiefreaks.Xna;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Editor.Input;
using Indiefreaks.Xna.GameComponent;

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

/*
 * Carries the player that PlayerLogin, PlayerLogoff, or a session's PlayerJoined and PlayerLeft
 * events concern.
 */
using System;

namespace GTAttack.Sessions
{
    public class IdentifiedPlayerEventArgs : EventArgs
    {
        public IdentifiedPlayerEventArgs(IdentifiedPlayer identifiedPlayer)
        {
            IdentifiedPlayer = identifiedPlayer;
        }

        public IdentifiedPlayer IdentifiedPlayer { get; private set; }
    }
}

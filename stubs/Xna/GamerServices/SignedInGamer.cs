// Stand-in for XNA's SignedInGamer (Microsoft.Xna.Framework.GamerServices): local profiles on this
// machine. One profile, "Player One", is signed in on PlayerIndex.One from the start; SignIn and
// SignOut (stand-in calls for tests) change who is signed in and raise SignedIn / SignedOut;
// OnAnotherMachine gives a profile of another machine for a test's own NetworkSession.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A profile signed in on a controller of this machine.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        private static readonly List<SignedInGamer> _signedInGamers = new List<SignedInGamer>();

        /// <summary>
        /// The signed-in profiles, in PlayerIndex order.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get; private set; }

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPrivileges Privileges { get; private set; }

        static SignedInGamer()
        {
            SignedInGamers = new SignedInGamerCollection(_signedInGamers);
            _signedInGamers.Add(new SignedInGamer(PlayerIndex.One, "Player One"));
        }

        private SignedInGamer(PlayerIndex playerIndex, string gamertag)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
        }

        /// <summary>
        /// Stand-in call for tests: a profile signed in on another machine, to play that machine's
        /// NetworkSession inside this process. It is not in SignedInGamers and raises no event.
        /// </summary>
        public static SignedInGamer OnAnotherMachine(string gamertag)
        {
            return new SignedInGamer(PlayerIndex.One, gamertag);
        }

        /// <summary>
        /// Signs a profile in on the controller (signing out whoever was there) and raises SignedIn.
        /// </summary>
        public static void SignIn(PlayerIndex playerIndex, string gamertag)
        {
            SignOut(playerIndex);

            SignedInGamer gamer = new SignedInGamer(playerIndex, gamertag);
            int index = _signedInGamers.FindIndex(g => g.PlayerIndex > playerIndex);
            _signedInGamers.Insert(index < 0 ? _signedInGamers.Count : index, gamer);
            if (SignedIn != null)
            {
                SignedIn(null, new SignedInEventArgs(gamer));
            }
        }

        /// <summary>
        /// Signs out the profile on the controller, if any, and raises SignedOut.
        /// </summary>
        public static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInGamers[playerIndex];
            if (gamer == null)
            {
                return;
            }

            _signedInGamers.Remove(gamer);
            if (SignedOut != null)
            {
                SignedOut(null, new SignedOutEventArgs(gamer));
            }
        }
    }
}

// Stand-in for XNA's Gamer (Microsoft.Xna.Framework.GamerServices): a player known by a gamertag.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A player, signed in here or playing in a network session.
    /// </summary>
    public abstract class Gamer
    {
        public string Gamertag { get; private set; }

        protected Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }
    }
}

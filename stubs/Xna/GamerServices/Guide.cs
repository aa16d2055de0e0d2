// Stand-in for XNA's Guide (Microsoft.Xna.Framework.GamerServices): the game runs as a trial; the
// system guide never shows and the marketplace purchase never completes.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Whether the game answers as a trial; true unless a test sets it to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>
        /// True while the game is a trial (not bought).
        /// </summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// Whether the system guide is over the game; it never is here.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Would offer the full game for purchase; here nothing happens and the game stays a trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}

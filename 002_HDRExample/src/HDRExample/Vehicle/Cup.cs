using Indiefreaks.AceOnSteroids;
using HDRExample.Screens;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// A career cup: the tracks it runs, its race style and the laps or points each race takes.
    /// </summary>
    public class Cup
    {
        public int firsttrack;
        public int lasttrack;
        public int Laps;
        /// <summary>
        /// Elimination points for Elimination cups, poker points for Poker cups.
        /// </summary>
        public int Points;
        public RaceStyle racestyle;

        /// <summary>
        /// The image and name are the cup select screen's; that screen keeps its own, so they are
        /// not stored here.
        /// </summary>
        public Cup(int firsttrack, int lasttrack, string image, string name, Cups cup, int laps, int points, RaceStyle racestyle)
        {
            this.firsttrack = firsttrack;
            this.lasttrack = lasttrack;
            Laps = laps;
            Points = points;
            this.racestyle = racestyle;
        }
    }
}

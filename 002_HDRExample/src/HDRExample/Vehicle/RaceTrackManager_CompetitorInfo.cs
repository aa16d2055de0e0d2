namespace HDRExample.Vehicle
{
    /// <summary>
    /// What TrackManager.GetCompetitorInfo hands out about a competitor.
    /// </summary>
    public interface RaceTrackManager_CompetitorInfo
    {
        /// <summary>
        /// The competitor's id in the game (0 is player one in split screen; -1 if none is set).
        /// </summary>
        int GetGameManagerID();
    }
}

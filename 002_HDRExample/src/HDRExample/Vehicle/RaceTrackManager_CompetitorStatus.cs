namespace HDRExample.Vehicle
{
    /// <summary>
    /// State of one competitor in the race.
    /// </summary>
    public enum RaceTrackManager_CompetitorStatus
    {
        Invalid,
        Finished,
        Retired,
        Racing
    }
}

namespace HDRExample.Vehicle
{
    /// <summary>
    /// State of the race the track manager runs.
    /// </summary>
    public enum RaceTrackManager_RaceStatus
    {
        MainMenu,
        GetReady,
        Racing,
        Testing,
        Finished,
        DriversLost,
        Empty,
        Predrive
    }
}

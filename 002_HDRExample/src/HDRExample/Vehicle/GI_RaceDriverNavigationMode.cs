namespace HDRExample.Vehicle
{
    /// <summary>
    /// How a driver is steering: following the racing line, recovering, or the other modes the controllers test.
    /// </summary>
    public enum GI_RaceDriverNavigationMode
    {
        LineFollowing,
        Recovery,
        SpeedAveraging,
        Driving,
        Racing
    }
}

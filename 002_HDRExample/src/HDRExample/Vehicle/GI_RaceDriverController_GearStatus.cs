namespace HDRExample.Vehicle
{
    /// <summary>
    /// Whether a driver's car is out of gear or driving.
    /// </summary>
    public enum GI_RaceDriverController_GearStatus
    {
        Neutral,
        Engaged
    }
}

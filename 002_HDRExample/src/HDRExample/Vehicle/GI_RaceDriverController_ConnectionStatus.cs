namespace HDRExample.Vehicle
{
    /// <summary>
    /// Whether a driver is still in the race; a driver starts Connected.
    /// </summary>
    public enum GI_RaceDriverController_ConnectionStatus
    {
        Connected,
        Disconnected
    }
}

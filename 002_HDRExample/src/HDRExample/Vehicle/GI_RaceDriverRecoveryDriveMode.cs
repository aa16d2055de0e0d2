namespace HDRExample.Vehicle
{
    /// <summary>
    /// Direction a car drives while it recovers back onto the track.
    /// </summary>
    public enum GI_RaceDriverRecoveryDriveMode
    {
        Forward,
        Reverse
    }
}

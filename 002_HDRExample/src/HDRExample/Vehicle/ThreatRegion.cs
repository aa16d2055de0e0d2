namespace HDRExample.Vehicle
{
    /// <summary>
    /// Which sensor around a computer car saw another car.
    /// </summary>
    public enum ThreatRegion
    {
        Front,
        Left,
        Right,
        LongRange
    }
}

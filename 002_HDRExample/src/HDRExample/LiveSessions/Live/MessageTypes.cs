namespace HDRExample.LiveSessions.Live
{
    /// <summary>
    /// First byte of every game packet; PlayerCardComponent writes CardScore as the literal 10.
    /// </summary>
    public enum MessageTypes
    {
        DummySend = 0,
        DummyRespond,
        SynchClockSend,
        SynchClockRespond,
        AnnounceRaceStart,
        PositionInputUpdate,
        ActivateWeapon,
        LevelLoaded,
        CarSelect,
        RaceInfo,
        CardScore = 10
    }
}

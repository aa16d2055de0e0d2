namespace HDRExample.LiveSessions.Live
{
    /// <summary>
    /// Where a LIVE game stands, kept by GamePlayNetworkManager.Status.
    /// </summary>
    public enum GameStatus
    {
        MainMenu,
        Lobby,
        PreRace,
        LevelLoaded,
        Race
    }
}

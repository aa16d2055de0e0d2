namespace Indiefreaks.AceOnSteroids
{
    /// <summary>
    /// How the race session was started: quick race against the computer, two-player split screen, career cup or LIVE.
    /// </summary>
    public enum GameType
    {
        QuickRace,
        SplitScreen,
        Career,
        Live
    }
}

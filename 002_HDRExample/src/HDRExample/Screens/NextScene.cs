namespace HDRExample.Screens
{
    /// <summary>
    /// The state Track1 loads once its session has closed.
    /// </summary>
    public enum NextScene
    {
        MainMenu,
        RaceResults,
        Track
    }
}

namespace HDRExample.Screens
{
    /// <summary>
    /// The four tracks; HDRGame.Track holds the value as an int (0..3).
    /// </summary>
    public enum Tracks
    {
        Track1 = 0,
        Track2,
        Track3,
        Track4
    }
}

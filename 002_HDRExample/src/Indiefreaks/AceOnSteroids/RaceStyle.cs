namespace Indiefreaks.AceOnSteroids
{
    /// <summary>
    /// The race rules. Battle is the lap race; the lobby cycles the values 0..2 in this order.
    /// </summary>
    public enum RaceStyle
    {
        Battle = 0,
        Elimination = 1,
        Poker = 2
    }
}

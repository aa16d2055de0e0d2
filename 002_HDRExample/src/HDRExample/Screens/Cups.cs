namespace HDRExample.Screens
{
    /// <summary>
    /// The career cups, in the order RaceManager fills its cup list; Count means no cup.
    /// </summary>
    public enum Cups
    {
        BattleCup = 0,
        BattleCupExtreme,
        EliminationCup,
        EliminationCupEndurance,
        PokerCup,
        PokerCupEndurance,
        Count
    }
}

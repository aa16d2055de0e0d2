namespace GTAttack.Logic
{
    /// <summary>
    /// A player's place among the identified players (player one, two, ...), whatever game pad
    /// the player uses.
    /// </summary>
    public enum LogicalPlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }
}

namespace HDRExample.Vehicle
{
    /// <summary>
    /// A remote player's controls as sent in a position update: stick X and both triggers.
    /// </summary>
    public struct NetInput
    {
        public float leftX;
        public float lefttrigger;
        public float righttrigger;
    }
}

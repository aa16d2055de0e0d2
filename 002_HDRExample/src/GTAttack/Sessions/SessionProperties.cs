namespace GTAttack.Sessions
{
    /// <summary>
    /// Eight optional integers that describe a session; a search matches the ones it sets.
    /// </summary>
    public class SessionProperties
    {
        private readonly int?[] _values = new int?[8];

        public int Count
        {
            get { return _values.Length; }
        }

        public int? this[int index]
        {
            get { return _values[index]; }
            set { _values[index] = value; }
        }
    }
}

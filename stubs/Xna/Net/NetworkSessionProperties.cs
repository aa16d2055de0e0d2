// Stand-in for XNA's NetworkSessionProperties (Microsoft.Xna.Framework.Net): eight optional
// integers that describe a session and are matched when searching.
namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSessionProperties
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

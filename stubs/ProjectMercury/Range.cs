// Stand-in for ProjectMercury's Range (ProjectMercury): a closed range of floats.
namespace ProjectMercury
{
    /// <summary>
    /// A range from Minimum to Maximum.
    /// </summary>
    public struct Range
    {
        public float Minimum;
        public float Maximum;

        public Range(float minimum, float maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// A single value is the range from that value to itself.
        /// </summary>
        public static implicit operator Range(float value)
        {
            return new Range(value, value);
        }
    }
}

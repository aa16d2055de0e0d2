// Stand-in for ProjectMercury's Range (ProjectMercury): a range of floats given as a setting.
// Nothing reads its bounds, so it keeps none.
namespace ProjectMercury
{
    /// <summary>
    /// A range from minimum to maximum.
    /// </summary>
    public struct Range
    {
        public Range(float minimum, float maximum)
        {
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

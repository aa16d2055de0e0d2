// Stand-in for ProjectMercury's ColourRange (ProjectMercury): a range for each colour channel.
namespace ProjectMercury
{
    /// <summary>
    /// Ranges of the red, green and blue channels of released particles.
    /// </summary>
    public struct ColourRange
    {
        public Range Red;
        public Range Green;
        public Range Blue;
    }
}

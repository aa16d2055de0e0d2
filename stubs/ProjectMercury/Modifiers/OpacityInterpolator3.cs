// Stand-in for ProjectMercury's OpacityInterpolator3 (ProjectMercury.Modifiers): keeps its
// settings.
namespace ProjectMercury.Modifiers
{
    public class OpacityInterpolator3 : Modifier
    {
        public float InitialOpacity { get; set; }
        public float MedianOpacity { get; set; }
        public float FinalOpacity { get; set; }

        /// <summary>
        /// The point of the life (0 to 1) where MedianOpacity is reached.
        /// </summary>
        public float Median { get; set; }
    }
}

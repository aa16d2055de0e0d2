// Stand-in for ProjectMercury's ScaleInterpolator3 (ProjectMercury.Modifiers): keeps its settings.
namespace ProjectMercury.Modifiers
{
    public class ScaleInterpolator3 : Modifier
    {
        public float InitialScale { get; set; }
        public float MedianScale { get; set; }
        public float FinalScale { get; set; }

        /// <summary>
        /// The point of the life (0 to 1) where MedianScale is reached.
        /// </summary>
        public float Median { get; set; }
    }
}

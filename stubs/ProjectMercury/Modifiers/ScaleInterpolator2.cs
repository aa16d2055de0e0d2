// Stand-in for ProjectMercury's ScaleInterpolator2 (ProjectMercury.Modifiers): keeps its settings.
namespace ProjectMercury.Modifiers
{
    public class ScaleInterpolator2 : Modifier
    {
        public float InitialScale { get; set; }
        public float FinalScale { get; set; }
    }
}

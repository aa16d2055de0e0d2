// Stand-in for ProjectMercury's DampingModifier (ProjectMercury.Modifiers): keeps its setting.
namespace ProjectMercury.Modifiers
{
    public class DampingModifier : Modifier
    {
        public float DampingCoefficient { get; set; }
    }
}

// Stand-in for ProjectMercury's RotationModifier (ProjectMercury.Modifiers): keeps its setting.
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
    public class RotationModifier : Modifier
    {
        public Vector3 RotationRate { get; set; }
    }
}

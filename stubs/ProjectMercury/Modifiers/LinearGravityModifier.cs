// Stand-in for ProjectMercury's LinearGravityModifier (ProjectMercury.Modifiers): keeps its
// setting.
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
    public class LinearGravityModifier : Modifier
    {
        public Vector3 GravityVector { get; set; }
    }
}

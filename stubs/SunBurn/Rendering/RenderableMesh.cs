// Stand-in for a SunBurn renderable mesh (SynapseGaming.LightingSystem.Rendering): the effect one
// mesh part of a SceneObject is drawn with. Nothing is drawn.
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Rendering
{
    public class RenderableMesh
    {
        internal RenderableMesh(Effect effect)
        {
            Effect = effect;
        }

        public Effect Effect { get; set; }
    }
}

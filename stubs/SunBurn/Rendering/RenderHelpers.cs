// Stand-in for SunBurn's debug render helpers (SynapseGaming.LightingSystem.Rendering): they accept
// lines and boxes and draw nothing.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Rendering
{
    public class LineRenderHelper
    {
        public void Clear()
        {
        }

        public void Submit(Vector3 start, Vector3 end, Color color)
        {
        }

        /// <summary>
        /// Draws nothing.
        /// </summary>
        public void Render(Effect effect)
        {
        }
    }

    public class BoundingBoxRenderHelper
    {
    }
}

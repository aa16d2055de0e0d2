// Stand-in for a ProjectMercury renderer (ProjectMercury.Renderers): accepts effects to render and
// draws nothing.
using Microsoft.Xna.Framework;

namespace ProjectMercury.Renderers
{
    /// <summary>
    /// Renders particle effects; the stand-in draws nothing.
    /// </summary>
    public class ParticleRenderer
    {
        /// <summary>
        /// Draws the effect's live particles (here: nothing).
        /// </summary>
        public void RenderEffect(ParticleEffect effect, Matrix world, Matrix view, Matrix projection, Vector3 cameraPosition)
        {
        }
    }
}

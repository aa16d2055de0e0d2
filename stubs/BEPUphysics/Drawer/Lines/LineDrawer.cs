// Stand-in for BEPUphysicsDrawer's LineDrawer (BEPUphysicsDrawer.Lines): a debug line renderer
// that draws nothing.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BEPUphysicsDrawer.Lines
{
    public class LineDrawer
    {
        public LineDrawer(GraphicsDevice device)
        {
        }

        /// <summary>
        /// Draws nothing.
        /// </summary>
        public void Draw(Matrix view, Matrix projection)
        {
        }
    }
}

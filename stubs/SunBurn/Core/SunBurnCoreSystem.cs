// Stand-in for SunBurn's SunBurnCoreSystem (SynapseGaming.LightingSystem.Core): the engine's global
// access to the graphics device service. SunBurnInterface's constructor sets Instance.
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Core
{
    public class SunBurnCoreSystem
    {
        internal SunBurnCoreSystem(IGraphicsDeviceService graphicsdevicemanager)
        {
            GraphicsDeviceManager = graphicsdevicemanager;
        }

        /// <summary>
        /// The system of the last SunBurnInterface created.
        /// </summary>
        public static SunBurnCoreSystem Instance { get; internal set; }

        public IGraphicsDeviceService GraphicsDeviceManager { get; private set; }
    }
}

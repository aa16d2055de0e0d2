// Stand-in for SunBurn's FrameBuffers (SynapseGaming.LightingSystem.Rendering): the renderer's
// buffer set. Nothing is drawn, so no buffers are made.
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    public class FrameBuffers
    {
        public FrameBuffers(int width, int height, DetailPreference precision, DetailPreference quality)
        {
        }
    }
}

// Stand-in for SunBurn's MeshData (SynapseGaming.LightingSystem.Rendering): engine mesh data is not
// written, so it holds nothing.

namespace SynapseGaming.LightingSystem.Rendering
{
    public class MeshData
    {
    }
}

// Stand-in for SunBurn's IRenderableEffect (SynapseGaming.LightingSystem.Effects): render settings of
// an engine effect.

namespace SynapseGaming.LightingSystem.Effects
{
    public interface IRenderableEffect
    {
        bool DoubleSided { get; set; }
    }
}

// Stand-in for SunBurn's HDR post-processor (SynapseGaming.LightingSystem.Effects): it is added to
// and removed from the post-process manager and draws nothing.

namespace SynapseGaming.LightingSystem.Effects
{
    /// <summary>
    /// A post-processing pass held by the post-process manager.
    /// </summary>
    public interface IPostProcessor
    {
    }

    public class HighDynamicRangePostProcessor : IPostProcessor
    {
    }
}

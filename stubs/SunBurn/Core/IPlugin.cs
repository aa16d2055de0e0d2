// Stand-in for SunBurn's IPlugin (SynapseGaming.LightingSystem.Core): an engine plug-in's entry
// points.

namespace SynapseGaming.LightingSystem.Core
{
    public interface IPlugin
    {
        void Initialize(IManagerServiceProvider sceneinterface);

        void Unload();
    }
}

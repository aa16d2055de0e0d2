// Stand-in for a SunBurn prefab (SynapseGaming.LightingSystem.Core): prefabs are not written, so
// every prefab creates an empty entity group.
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Core
{
    public class Prefab
    {
        /// <summary>
        /// Creates a new, empty SceneEntityGroup.
        /// </summary>
        public object CreateObject()
        {
            return new SceneEntityGroup();
        }
    }
}

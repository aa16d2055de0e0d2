// Stand-in for SunBurn's SceneEnvironment (SynapseGaming.LightingSystem.Core): a scene's
// environment settings; the content repository hands back a default one.

namespace SynapseGaming.LightingSystem.Core
{
    public class SceneEnvironment
    {
        /// <summary>
        /// Farthest visible distance, used as the cameras' far plane.
        /// </summary>
        public float VisibleDistance { get; set; } = 1000f;
    }
}

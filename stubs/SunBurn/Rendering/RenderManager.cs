// Stand-in for SunBurn's render manager (SynapseGaming.LightingSystem.Rendering): accepts the calls
// of a frame and draws nothing.
using System;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// The render manager as SceneInterface.RenderManager exposes it.
    /// </summary>
    public interface IRenderManager : IRenderableManager
    {
        void Render();
    }

    public class RenderManager : BaseManager, IRenderManager
    {
        public RenderManager(IManagerServiceProvider sceneinterface)
            : base(sceneinterface)
        {
        }

        public override Type ManagerType
        {
            get { return typeof(IRenderManager); }
        }

        public void BeginFrameRendering(ISceneState scenestate)
        {
        }

        public void EndFrameRendering()
        {
        }

        /// <summary>
        /// Draws nothing.
        /// </summary>
        public void Render()
        {
        }
    }
}

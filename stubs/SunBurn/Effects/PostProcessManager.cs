// Stand-in for SunBurn's PostProcessManager (SynapseGaming.LightingSystem.Effects): keeps the list of
// post-processors; nothing is drawn. Unload empties the list; Clear leaves it.
using System;
using System.Collections.Generic;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Effects
{
    /// <summary>
    /// The post-process manager as SceneInterface.PostProcessManager exposes it.
    /// </summary>
    public interface IPostProcessManager : IManager
    {
        void AddPostProcessor(IPostProcessor processor);

        void RemovePostProcessor(IPostProcessor processor);
    }

    public class PostProcessManager : BaseManager, IPostProcessManager
    {
        private readonly List<IPostProcessor> _processors = new List<IPostProcessor>();

        public PostProcessManager(IManagerServiceProvider sceneinterface)
            : base(sceneinterface)
        {
        }

        public override Type ManagerType
        {
            get { return typeof(IPostProcessManager); }
        }

        public void AddPostProcessor(IPostProcessor processor)
        {
            if (!_processors.Contains(processor))
                _processors.Add(processor);
        }

        public void RemovePostProcessor(IPostProcessor processor)
        {
            _processors.Remove(processor);
        }

        public override void Unload()
        {
            _processors.Clear();
        }
    }
}

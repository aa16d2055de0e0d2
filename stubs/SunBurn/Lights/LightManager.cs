// Stand-in for SunBurn's light manager (SynapseGaming.LightingSystem.Lights): holds the submitted
// lights until Remove, Clear or Unload; lighting is not drawn.
using System;
using System.Collections.Generic;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Lights
{
    /// <summary>
    /// The light manager as SceneInterface.LightManager exposes it.
    /// </summary>
    public interface ILightManager : IManager
    {
        void Submit(PointLight light);

        void Remove(PointLight light);
    }

    public class LightManager : BaseManager, ILightManager
    {
        private readonly List<PointLight> _lights = new List<PointLight>();

        public LightManager(IManagerServiceProvider sceneinterface)
            : base(sceneinterface)
        {
        }

        public override Type ManagerType
        {
            get { return typeof(ILightManager); }
        }

        public void Submit(PointLight light)
        {
            if (!_lights.Contains(light))
                _lights.Add(light);
        }

        public void Remove(PointLight light)
        {
            _lights.Remove(light);
        }

        public override void Clear()
        {
            _lights.Clear();
        }

        public override void Unload()
        {
            _lights.Clear();
        }
    }
}

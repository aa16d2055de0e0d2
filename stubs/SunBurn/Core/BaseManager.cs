// Stand-in for the common part of SunBurn's built-in managers (SynapseGaming.LightingSystem.Core):
// owner, graphics service and process order. Preferences, Clear and Unload do nothing unless a
// manager overrides them.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// Base of the stand-in's built-in managers.
    /// </summary>
    public abstract class BaseManager : IManager
    {
        protected BaseManager(IManagerServiceProvider sceneinterface)
        {
            OwnerSceneInterface = sceneinterface;
        }

        public abstract Type ManagerType { get; }

        public int ManagerProcessOrder { get; set; }

        public IGraphicsDeviceService GraphicsDeviceManager
        {
            get { return SunBurnCoreSystem.Instance.GraphicsDeviceManager; }
        }

        public IManagerServiceProvider OwnerSceneInterface { get; private set; }

        public virtual void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        public virtual void Clear()
        {
        }

        public virtual void Unload()
        {
        }
    }
}

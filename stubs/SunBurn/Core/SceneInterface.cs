// Stand-in for SunBurn's SceneInterface (SynapseGaming.LightingSystem.Core): the manager registry.
// Managers are kept in the order they were added; lookups return the first one of the asked type.
// Update runs the object manager first, then every other updatable manager by ManagerProcessOrder.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Core
{
    public class SceneInterface : IManagerServiceProvider
    {
        private readonly List<IManagerService> _managers = new List<IManagerService>();

        protected SceneInterface()
        {
            ActiveSceneInterface = this;
        }

        /// <summary>
        /// The scene interface created last.
        /// </summary>
        public static SceneInterface ActiveSceneInterface { get; private set; }

        public IObjectManager ObjectManager
        {
            get { return GetManager<IObjectManager>(); }
        }

        public ILightManager LightManager
        {
            get { return GetManager<ILightManager>(); }
        }

        public IRenderManager RenderManager
        {
            get { return GetManager<IRenderManager>(); }
        }

        public IPostProcessManager PostProcessManager
        {
            get { return GetManager<IPostProcessManager>(); }
        }

        public IEditor Editor
        {
            get { return GetManager<IEditor>(); }
        }

        /// <summary>
        /// Registers a manager; adding one that is already registered does nothing.
        /// </summary>
        public void AddManager(IManagerService manager)
        {
            if (!_managers.Contains(manager))
                _managers.Add(manager);
        }

        /// <summary>
        /// Takes a manager out of the registry without clearing or unloading it.
        /// </summary>
        public void RemoveManager(IManagerService manager)
        {
            _managers.Remove(manager);
        }

        public T GetManager<T>(bool required = false) where T : class
        {
            return (T)GetManager(typeof(T), required);
        }

        public object GetManager(Type managertype, bool required)
        {
            foreach (IManagerService manager in _managers)
            {
                if (managertype.IsInstanceOfType(manager))
                    return manager;
            }
            if (required)
                throw new InvalidOperationException("No manager of type " + managertype.FullName + " is registered.");
            return null;
        }

        /// <summary>
        /// Updates the object manager (and with it the submitted objects' components), then every
        /// other updatable manager in ManagerProcessOrder.
        /// </summary>
        public void Update(GameTime gametime)
        {
            List<IUpdatableManager> managers = _managers.OfType<IUpdatableManager>()
                .OrderBy(manager => manager is IObjectManager ? 0 : 1)
                .ThenBy(manager => manager.ManagerProcessOrder)
                .ToList();
            foreach (IUpdatableManager manager in managers)
                manager.Update(gametime);
        }

        /// <summary>
        /// Clears the scene content of every manager, the object manager first.
        /// </summary>
        public void Clear()
        {
            foreach (IManager manager in ObjectManagerFirst().OfType<IManager>())
                manager.Clear();
        }

        /// <summary>
        /// Unloads every manager, the object manager first, and empties the registry.
        /// </summary>
        public void Unload()
        {
            foreach (IManagerService manager in ObjectManagerFirst())
            {
                if (manager is IManager)
                    ((IManager)manager).Unload();
                else if (manager is IUnloadable)
                    ((IUnloadable)manager).Unload();
            }
            _managers.Clear();
        }

        /// <summary>
        /// Submits every entity of the scene's entity groups to the object manager.
        /// </summary>
        public void Submit(IScene scene)
        {
            foreach (ISceneEntityGroup group in scene.EntityGroups)
            {
                foreach (ISceneEntity entity in group.Entities)
                    ObjectManager.Submit(entity);
            }
        }

        public void ApplyPreferences(ISystemPreferences preferences)
        {
            foreach (IManager manager in _managers.OfType<IManager>().ToList())
                manager.ApplyPreferences(preferences);
        }

        /// <summary>
        /// Calls BeginFrameRendering on every renderable manager.
        /// </summary>
        public void BeginFrameRendering(ISceneState scenestate)
        {
            foreach (IRenderableManager manager in _managers.OfType<IRenderableManager>().ToList())
                manager.BeginFrameRendering(scenestate);
        }

        /// <summary>
        /// Calls EndFrameRendering on every renderable manager.
        /// </summary>
        public void EndFrameRendering()
        {
            foreach (IRenderableManager manager in _managers.OfType<IRenderableManager>().ToList())
                manager.EndFrameRendering();
        }

        private List<IManagerService> ObjectManagerFirst()
        {
            return _managers.OrderBy(manager => manager is IObjectManager ? 0 : 1).ToList();
        }
    }
}

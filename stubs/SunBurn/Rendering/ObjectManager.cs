// Stand-in for SunBurn's ObjectManager (SynapseGaming.LightingSystem.Rendering): holds the submitted
// scene entities. Submitting an entity calls OnSubmittedToManager(this) on its components; each
// Update calls every submitted entity's Update, which updates its components; removing calls
// OnRemovedFromManager(this). Clear and Unload remove every entity.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// The object manager as SceneInterface.ObjectManager exposes it.
    /// </summary>
    public interface IObjectManager : IUpdatableManager
    {
        void Submit(ISceneEntity entity);

        void Remove(ISceneEntity entity);

        /// <summary>
        /// Finds a submitted entity by UniqueId that is a T.
        /// </summary>
        bool Find<T>(int uniqueid, ref T obj) where T : class;
    }

    public class ObjectManager : BaseManager, IObjectManager
    {
        private readonly List<SceneEntity> _entities = new List<SceneEntity>();

        public ObjectManager(IManagerServiceProvider sceneinterface)
            : base(sceneinterface)
        {
        }

        public override Type ManagerType
        {
            get { return typeof(IObjectManager); }
        }

        /// <summary>
        /// Submits the entity; an entity already submitted stays as it is.
        /// </summary>
        public void Submit(ISceneEntity entity)
        {
            SceneEntity sceneentity = (SceneEntity)entity;
            if (sceneentity.SubmittedTo == this)
                return;
            sceneentity.SubmittedTo = this;
            _entities.Add(sceneentity);
            foreach (IComponent component in sceneentity.Components.ToArray())
            {
                if (sceneentity.Components.Contains(component))
                    component.OnSubmittedToManager(this);
            }
        }

        /// <summary>
        /// Removes the entity; an entity not submitted here is ignored.
        /// </summary>
        public void Remove(ISceneEntity entity)
        {
            SceneEntity sceneentity = (SceneEntity)entity;
            if (sceneentity.SubmittedTo != this)
                return;
            _entities.Remove(sceneentity);
            foreach (IComponent component in sceneentity.Components.ToArray())
            {
                if (sceneentity.Components.Contains(component))
                    component.OnRemovedFromManager(this);
            }
            sceneentity.SubmittedTo = null;
        }

        public bool Find<T>(int uniqueid, ref T obj) where T : class
        {
            foreach (SceneEntity entity in _entities)
            {
                if (entity.UniqueId == uniqueid && entity is T)
                {
                    obj = (T)(object)entity;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Updates the entities submitted when the update starts, skipping any removed meanwhile.
        /// </summary>
        public void Update(GameTime gametime)
        {
            foreach (SceneEntity entity in _entities.ToArray())
            {
                if (entity.SubmittedTo == this)
                    entity.Update(gametime);
            }
        }

        public override void Clear()
        {
            foreach (SceneEntity entity in _entities.ToArray())
                Remove(entity);
        }

        public override void Unload()
        {
            Clear();
        }
    }
}

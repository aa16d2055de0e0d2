// Stand-in for SunBurn's SceneEntityGroup (SynapseGaming.LightingSystem.Rendering): a named list of
// scene entities, as prefabs and scenes hold them.
using System.Collections.Generic;

namespace SynapseGaming.LightingSystem.Rendering
{
    public interface ISceneEntityGroup
    {
        IList<ISceneEntity> Entities { get; }

        string Name { get; }
    }

    public class SceneEntityGroup : ISceneEntityGroup
    {
        private readonly List<ISceneEntity> _entities = new List<ISceneEntity>();

        public IList<ISceneEntity> Entities
        {
            get { return _entities; }
        }

        public string Name { get; set; }

        /// <summary>
        /// A group of the same name holding a clone of every entity, in the same order.
        /// </summary>
        public SceneEntityGroup Clone()
        {
            SceneEntityGroup copy = new SceneEntityGroup();
            copy.Name = Name;
            foreach (ISceneEntity entity in _entities)
                copy._entities.Add((ISceneEntity)((SceneEntity)entity).Clone());
            return copy;
        }
    }
}

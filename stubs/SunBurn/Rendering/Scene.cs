// Stand-in for SunBurn's Scene (SynapseGaming.LightingSystem.Rendering): the entity groups of a
// scene. Engine scenes are not written, so the content repository hands back empty ones.
using System.Collections.Generic;

namespace SynapseGaming.LightingSystem.Rendering
{
    public interface IScene
    {
        IList<ISceneEntityGroup> EntityGroups { get; }
    }

    public class Scene : IScene
    {
        private readonly List<ISceneEntityGroup> _entityGroups = new List<ISceneEntityGroup>();

        public IList<ISceneEntityGroup> EntityGroups
        {
            get { return _entityGroups; }
        }
    }
}

// Stand-in for SunBurn's ContentRepository (SynapseGaming.LightingSystem.Core): engine scenes and
// prefabs are not written, so it hands back an empty Scene, a default SceneEnvironment and empty
// prefabs; every other asset (Model, Texture2D, ...) is loaded through the ContentManager that read
// the repository. ContentRepositoryReader creates it.
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Core
{
    public class ContentRepository
    {
        private readonly ContentManager _content;

        internal ContentRepository(ContentManager content)
        {
            _content = content;
        }

        /// <summary>
        /// A new empty Scene or default SceneEnvironment for those types; any other type is loaded
        /// as the asset of that name.
        /// </summary>
        public T Load<T>(string assetname)
        {
            if (typeof(T) == typeof(Scene))
                return (T)(object)new Scene();
            if (typeof(T) == typeof(SceneEnvironment))
                return (T)(object)new SceneEnvironment();
            return _content.Load<T>(assetname);
        }

        public Prefab LoadPrefab(string name)
        {
            return new Prefab();
        }
    }
}

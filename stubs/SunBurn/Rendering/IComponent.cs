// Stand-in for SunBurn's component interface (SynapseGaming.LightingSystem.Rendering): the life cycle
// a ComponentCollection and the object manager drive. BaseComponent<T> implements it.
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    public interface IComponent
    {
        void OnAddedToParentObject();

        void OnInitialize();

        void OnSubmittedToManager(IManagerService manager);

        void OnUpdate(GameTime gametime);

        void OnRemovedFromManager(IManagerService manager);

        void OnRemovedFromParentObject();

        /// <summary>
        /// Sets the object the component belongs to (null when it leaves it).
        /// </summary>
        internal void SetParentObject(ISceneEntity parent);

        /// <summary>
        /// A copy of the component that belongs to no object.
        /// </summary>
        internal IComponent CloneComponent();
    }
}

// Stand-in for SunBurn's BaseComponent<T> (SynapseGaming.LightingSystem.Components): base of object
// behaviours. ComponentCollection and ObjectManager call the virtuals: OnAddedToParentObject and
// OnInitialize when added to an object, OnSubmittedToManager when the object is submitted to the
// object manager, OnUpdate once per update while submitted, OnRemovedFromManager and
// OnRemovedFromParentObject on the way out. The virtuals do nothing here.
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Components
{
    public abstract class BaseComponent<T> : IComponent
    {
        /// <summary>
        /// The object whose component collection holds this component.
        /// </summary>
        public T ParentObject { get; private set; }

        /// <summary>
        /// Same as ParentObject.
        /// </summary>
        public T Owner
        {
            get { return ParentObject; }
        }

        public virtual void OnAddedToParentObject()
        {
        }

        public virtual void OnInitialize()
        {
        }

        public virtual void OnSubmittedToManager(IManagerService manager)
        {
        }

        public virtual void OnUpdate(GameTime gametime)
        {
        }

        public virtual void OnRemovedFromManager(IManagerService manager)
        {
        }

        public virtual void OnRemovedFromParentObject()
        {
        }

        void IComponent.SetParentObject(ISceneEntity parent)
        {
            ParentObject = (T)(object)parent;
        }

        /// <summary>
        /// A field-by-field copy belonging to no object; reference fields stay shared until the
        /// copy's OnAddedToParentObject or OnInitialize replaces them.
        /// </summary>
        IComponent IComponent.CloneComponent()
        {
            BaseComponent<T> copy = (BaseComponent<T>)MemberwiseClone();
            copy.ParentObject = default(T);
            return copy;
        }
    }
}

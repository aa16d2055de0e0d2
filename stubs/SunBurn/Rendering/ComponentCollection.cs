// Stand-in for SunBurn's component collection (SynapseGaming.LightingSystem.Rendering): the
// components of one scene entity. Adding a component attaches it (OnAddedToParentObject, then
// OnInitialize) and, when the entity is already submitted to the object manager, submits it at once
// (OnSubmittedToManager). Removing does the reverse: OnRemovedFromManager when submitted, then
// OnRemovedFromParentObject.
using System.Collections;
using System.Collections.Generic;

namespace SynapseGaming.LightingSystem.Rendering
{
    public class ComponentCollection : IEnumerable<IComponent>
    {
        private readonly SceneEntity _owner;
        private readonly List<IComponent> _components = new List<IComponent>();

        internal ComponentCollection(SceneEntity owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The components in the order they were added.
        /// </summary>
        public IList<IComponent> Components
        {
            get { return _components; }
        }

        public void Add(IComponent component)
        {
            _components.Add(component);
            component.SetParentObject(_owner);
            component.OnAddedToParentObject();
            component.OnInitialize();
            if (_owner.SubmittedTo != null)
                component.OnSubmittedToManager(_owner.SubmittedTo);
        }

        public void Remove(IComponent component)
        {
            if (!_components.Remove(component))
                return;
            if (_owner.SubmittedTo != null)
                component.OnRemovedFromManager(_owner.SubmittedTo);
            component.OnRemovedFromParentObject();
            component.SetParentObject(null);
        }

        /// <summary>
        /// Removes the first component that is a T.
        /// </summary>
        public void Remove<T>() where T : class
        {
            IComponent component = _components.Find(item => item is T);
            if (component != null)
                Remove(component);
        }

        public void Clear()
        {
            foreach (IComponent component in _components.ToArray())
                Remove(component);
        }

        /// <summary>
        /// The first component that is a T, or null. Entities have no child objects, so recursive
        /// changes nothing.
        /// </summary>
        public T GetComponent<T>(bool recursive = false) where T : class
        {
            foreach (IComponent component in _components)
            {
                if (component is T)
                    return (T)component;
            }
            return null;
        }

        public IEnumerator<IComponent> GetEnumerator()
        {
            return _components.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal bool Contains(IComponent component)
        {
            return _components.Contains(component);
        }

        internal IComponent[] ToArray()
        {
            return _components.ToArray();
        }
    }
}

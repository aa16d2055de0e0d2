// Stand-in for SunBurn's BaseComponent<T> (SynapseGaming.LightingSystem.Components): base of object
// behaviours. ComponentCollection and ObjectManager call the virtuals: OnAddedToParentObject and
// OnInitialize when added to an object, OnSubmittedToManager when the object is submitted to the
// object manager, OnUpdate once per update while submitted, OnRemovedFromManager and
// OnRemovedFromParentObject on the way out. The virtuals do nothing here.
using System;
using System.Reflection;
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
        /// A copy belonging to no object: made by the type's own constructor, then given this
        /// component's field values. Objects the constructor makes (a list, a trigger component)
        /// stay the copy's own, so copies of one template never share them; other references are
        /// shared until the copy's OnAddedToParentObject or OnInitialize replaces them.
        /// </summary>
        IComponent IComponent.CloneComponent()
        {
            BaseComponent<T> copy = (BaseComponent<T>)Activator.CreateInstance(GetType(), true);
            for (Type type = GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType.IsValueType || field.FieldType == typeof(string) || field.GetValue(copy) == null)
                        field.SetValue(copy, field.GetValue(this));
                }
            }
            copy.ParentObject = default(T);
            return copy;
        }
    }
}

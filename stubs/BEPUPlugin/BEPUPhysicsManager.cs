// Stand-in for the BEPUPlugin physics manager (BEPUPlugin): the SunBurn manager that owns the
// BEPUphysics space of the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using BEPUphysics;
using BEPUPlugin.Components;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace BEPUPlugin
{
    /// <summary>
    /// Owns the space. The physics components of submitted objects register here. Each Update,
    /// unless SuspendPhysics is set, brings the physics entities up to date with their scene
    /// objects, steps the space by the elapsed game time and copies the results back.
    /// </summary>
    public class BEPUPhysicsManager : BaseManager, IUpdatableManager
    {
        private Space _space = new Space();
        private readonly Dictionary<BaseBEPUComponent, ISpaceObject> _components = new Dictionary<BaseBEPUComponent, ISpaceObject>();

        /// <param name="flag">Accepted as the caller gives it; the stand-in has no use for it.</param>
        public BEPUPhysicsManager(IManagerServiceProvider sceneinterface, bool flag)
            : base(sceneinterface)
        {
        }

        public override Type ManagerType
        {
            get { return typeof(BEPUPhysicsManager); }
        }

        /// <summary>
        /// While true, Update leaves the space and the scene objects as they are.
        /// </summary>
        public bool SuspendPhysics { get; set; }

        public void Update(GameTime gametime)
        {
            if (SuspendPhysics)
                return;

            BaseBEPUComponent[] components = _components.Keys.ToArray();
            foreach (BaseBEPUComponent component in components)
                component.PrepareStep();
            _space.Update((float)gametime.ElapsedGameTime.TotalSeconds);
            foreach (BaseBEPUComponent component in components)
            {
                if (_components.ContainsKey(component))
                    component.Synchronize();
            }
        }

        /// <summary>
        /// Empties the space and forgets every registered component.
        /// </summary>
        public override void Clear()
        {
            _space = new Space();
            _components.Clear();
        }

        public override void Unload()
        {
            Clear();
        }

        /// <summary>
        /// Puts the component's physics entity into the space; a component already registered
        /// stays as it is.
        /// </summary>
        internal void Add(BaseBEPUComponent component)
        {
            if (_components.ContainsKey(component))
                return;
            ISpaceObject spaceObject = component.PhysicsEntity;
            _components.Add(component, spaceObject);
            _space.Add(spaceObject);
        }

        /// <summary>
        /// Takes out what Add put into the space for the component.
        /// </summary>
        internal void Remove(BaseBEPUComponent component)
        {
            ISpaceObject spaceObject;
            if (_components.TryGetValue(component, out spaceObject))
            {
                _components.Remove(component);
                _space.Remove(spaceObject);
            }
        }
    }
}

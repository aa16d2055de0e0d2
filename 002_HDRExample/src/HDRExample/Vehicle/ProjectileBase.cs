/*
 * Base for moving projectiles. It owns a static, gravity-free collision sphere of radius 8 that it
 * adds to the entity, plus a particle trigger that follows the entity. Submission to the object
 * manager sets a 2-second lifespan and fetches the track manager. Each update then counts the
 * lifespan down, moves the entity forward, and removes both trigger and entity once time runs out.
 */
using System.Collections.Generic;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using GTAttack.Particles;
using BEPUPlugin.Components;
using BEPUPlugin;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUphysics.Collidables.MobileCollidables;
using SynapseGaming.LightingSystem.Components;
using BEPUphysics;
using BEPUVehiclePlugin;
using GTAttack.Core;
using Microsoft.Xna.Framework;
using ProjectMercury;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;
using ProjectMercury.Emitters;

namespace HDRExample.Vehicle
{
    public abstract class ProjectileBase : BaseComponent<ISceneEntity>
    {
        public Weapons WeaponType;
        protected ParticleSystem system;
        protected ParticleTrigger trigger;
        protected BEPUSphereTrigger sphereobject;
        protected TrackManager trackmanager;
        public int DeltaTime;
        public float lifespan = 2000;

        public ProjectileBase()
        {
            sphereobject = new BEPUSphereTrigger();
            sphereobject.AffectedByGravity = false;
            sphereobject.IsDynamic = false;
            sphereobject.Radius = 8;
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            lifespan -= gametime.ElapsedGameTime.Milliseconds;
            if (lifespan < 0)
            {
                Remove();
            }
            // The step is a quarter unit per elapsed millisecond along the entity's forward axis,
            // so 16 ms moves 4 units; the move still happens on the update that calls Remove.
            ParentObject.World *= Matrix.CreateTranslation(ParentObject.World.Forward * (gametime.ElapsedGameTime.Milliseconds / 4f));
            trigger.World = ParentObject.World;
        }

        protected virtual void Remove()
        {
            Application.SunBurn.ObjectManager.Remove(trigger);
            Application.SunBurn.ObjectManager.Remove(ParentObject);
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            ParentObject.Components.Add(sphereobject);
        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
            trigger = null;
            sphereobject = null;
            trackmanager = null;
            system = null;
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            if ((manager as ObjectManager) != null)
            {
                // DeltaTime milliseconds are taken off the 2000 ms start, so DeltaTime 500 leaves
                // 1500 ms.
                lifespan = 2000 - DeltaTime;
                Application.SunBurn.ObjectManager.Submit(trigger);
                trackmanager = Application.SunBurn.GetManager<TrackManager>(true);
            }
        }
    }
}

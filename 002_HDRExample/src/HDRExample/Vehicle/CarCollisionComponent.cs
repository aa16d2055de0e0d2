/*
 * Plays a crash sound when the car's physics box collides with something that the track manager
 * maps to another driver's controller. The sound instance is built when the component joins its
 * parent object. The collision handler is hooked up when the object is submitted to an
 * ObjectManager and unhooked when it is removed from an IObjectManager. OnCollision uses that
 * sound instance, so it must already exist when collision events arrive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics; 
using BEPUphysics;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.CollisionShapes.ConvexShapes;
using BEPUphysics.CollisionRuleManagement;
using GTAttack.Core;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Win32;
using Indiefreaks.Xna;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// Handles collision for the car
    /// </summary>
    public class CarCollisionComponent : BaseComponent<ISceneEntity>
    {
        SoundEffect crasheffect;
        SoundEffectInstance crashinstance;
        TrackManager trackmanager;

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            crasheffect = GTAttack.Core.Application.ContentManager.Load<SoundEffect>("CarSounds/Car Small Crash");
            // A single non-looping instance at 0.8 volume is reused for every crash, which lets
            // OnCollision check whether it is still playing.
            crashinstance = crasheffect.CreateInstance();
            crashinstance.IsLooped = false;
            crashinstance.Volume = .8f;
        }

        /// <summary>
        /// Adds collision stuff
        /// </summary>
        /// <param name="manager"></param>
        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager); 

            // Only an ObjectManager submission subscribes to the BEPUBox collision event and
            // caches the TrackManager; other managers get just the base call.
            if (manager is ObjectManager)
            {
                ParentObject.Components.GetComponent<BEPUPlugin.Components.BEPUBox>(true).CollisionDetected += OnCollision;
                trackmanager = GTAttack.Core.Application.SunBurn.GetManager<TrackManager>(true);
            }
        }


        /// <summary>
        /// Removes collision stuff
        /// </summary>
        /// <param name="manager"></param>
        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is IObjectManager)
            {
                // Unsubscribing the same handler stops further crash sounds once the object leaves
                // the manager.
                trackmanager = null;
                ParentObject.Components.GetComponent<BEPUPlugin.Components.BEPUBox>(true).CollisionDetected -= OnCollision;
            }
        }

        /// <summary>
        /// Plays the crash sound when the car hits another driver's car
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="other"></param>
        /// <param name="pair"></param>
        public void OnCollision<EntityCollidable>(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            // The TrackManager is fetched again on every collision instead of relying on the field
            // cached at submission.
            trackmanager = GTAttack.Core.Application.SunBurn.GetManager<TrackManager>(true);

            RaceDriverAbstractController oc = trackmanager.getOtherController(other);

            // A null controller means the collidable is not mapped to another driver, so such
            // contacts stay silent; requiring Stopped keeps repeated collision events from
            // restarting a crash sound that is already playing.
            if (oc != null && crashinstance.State == SoundState.Stopped)
            {
                crashinstance.Play();
            }
        }
    }
}

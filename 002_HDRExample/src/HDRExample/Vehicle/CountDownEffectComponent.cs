/*
 * Plays one spoken countdown sound for the scene entity it is attached to, picked by the entity's
 * name (Three, Two, One or Go). The sound is loaded and an instance made when the component is
 * attached to its parent. On each update the race status and countdown come from the TrackManager.
 * The instance plays while the count matches this entity and is stopped otherwise. Leaving the
 * ObjectManager stops the sound, and detaching from the parent disposes the instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using BEPUPlugin.Components;
using GTAttack.Core;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Serialization;
using SynapseGaming.LightingSystem.Rendering;

namespace HDRExample.Vehicle
{
    public class CountDownEffectComponent : BaseComponentAutoSerialization<ISceneEntity>
    {
        /// <summary>
        /// Only the sound matching ParentObject.Name is loaded into effect, so each countdown
        /// entity holds just its own clip and instance.
        /// </summary>
        private SoundEffect effect;
        private SoundEffectInstance instance;
        private TrackManager trackmanager;

        public CountDownEffectComponent()
        {
            
        }
         

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            trackmanager = Application.SunBurn.GetManager<TrackManager>();
            // Only these four names select a sound. The parent must carry one of them by the time
            // the component is attached, because effect is used right after the chain to create
            // the instance.
            if (ParentObject.Name == "Three")
            {
                effect = Application.ContentManager.Load<SoundEffect>("Three");

            }
            else if (ParentObject.Name == "Two")
            {
                effect = Application.ContentManager.Load<SoundEffect>("Two");
            }
            else if (ParentObject.Name == "One")
            {
                effect = Application.ContentManager.Load<SoundEffect>("One");

            }
            else if (ParentObject.Name == "Go")
            {
                effect = Application.ContentManager.Load<SoundEffect>("Go");

            }
            instance = effect.CreateInstance();

        }



        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            // Only removal from or submission to the ObjectManager is handled; calls from other
            // managers just pass to the base.
            if (manager is ObjectManager)
            {
                trackmanager = Application.SunBurn.GetManager<TrackManager>();
            }
        }


        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is ObjectManager)
            {
                trackmanager = null;

                // Stopping here keeps a countdown sound from running on after the entity leaves
                // the scene. The null check covers the case where no instance was created.
                if (instance != null)
                {
                    if (instance.State != SoundState.Stopped)
                    {
                        instance.Stop();
                    }
                }
            }
        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
            trackmanager = null;
            // Made when the component was added; a new one is made if it is added again.
            instance.Dispose();
        }

        public override void OnUpdate(GameTime gametime)
        {
            
            base.OnUpdate(gametime);
            // The manager is fetched again on every update, so this method does not depend on the
            // reference set on submit, which removal from the manager or parent clears.
            trackmanager = Application.SunBurn.GetManager<TrackManager>();

            // Outside GetReady, Racing and Testing nothing is started or stopped, so a sound
            // already playing keeps going.
            if (trackmanager.GetRaceStatus() == RaceTrackManager_RaceStatus.GetReady || trackmanager.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing
                    || trackmanager.GetRaceStatus() == RaceTrackManager_RaceStatus.Testing)
            {
                // Each case plays the sound only on the entity whose name matches the count and
                // stops it on the rest. For example, at 2 the Two entity plays, while a Three
                // entity still sounding is cut off. Count values outside 0–3 match no case and
                // change nothing.
                switch (trackmanager.GetRaceCountdown())
                {

                    case 3:

                        if (ParentObject.Name == "Three")
                        {
                            // Play is called on every update for as long as the countdown holds
                            // this value.
                            instance.Play();
                        }
                        else
                        {
                            if (instance.State != SoundState.Stopped)
                            {
                                instance.Stop();
                            }
                        }





                        break;

                    case 2:

                        if (ParentObject.Name == "Two")
                        {
                            instance.Play();
                        }
                        else
                        {
                            if (instance.State != SoundState.Stopped)
                            {
                                instance.Stop();
                            }
                        }

                        break;


                    case 1:


                        if (ParentObject.Name == "One")
                        {
                            instance.Play();
                        }
                        else
                        {

                            if (instance.State != SoundState.Stopped)
                            {
                                instance.Stop();
                            }
                        }

                        break;
                    case 0:

                        if (ParentObject.Name == "Go")
                        {
                            instance.Play();
                        }
                        else
                        {
                            // At zero only a playing instance is stopped, whereas the other cases
                            // stop any instance whose state is not Stopped.
                            if (instance.State == SoundState.Playing)
                            {
                                instance.Stop();
                            }
                        }


                        break;
                }


            }
        }
    }
}

/*
 * Plays looping engine sounds for a car and bends their pitch with speed and throttle. When the
 * component is added to its entity it loads two loops, and two more for the player's car. The
 * first update starts them. Removal from the object manager stops them and re-arms that start, and
 * removal from the entity disposes them. Each update puts the 3D emitter at the car and the
 * listener at the active camera, pauses non-player cars that are out of range, and then maps the
 * controller's speed and throttle onto one pitch shared by every loop.
 */
using System;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using GTAttack.Core;
using SynapseGaming.LightingSystem.Components;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using GTAttack.Camera;

namespace HDRExample.Vehicle
{
    public class EngineSoundComponent : BaseComponentAutoSerialization<ISceneEntity>
    {
        private bool isPlayer;
        private RaceDriverAbstractController controller;
        /// <summary>
        /// Records whether the non-player loops are paused by the distance check, so Pause and
        /// Resume are called only when the car moves in or out of range.
        /// </summary>
        private bool isPlaying = true;
        /// <summary>
        /// Starts true so the first update begins playback; OnRemovedFromManager sets it again so a
        /// re-submitted car restarts its loops.
        /// </summary>
        private bool firstupdate = true;
        private SoundEffect D, E, F, L;
        /// <summary>
        /// Di and Ei are created only for the player's car and stay null otherwise, which is why
        /// each use is guarded by isPlayer or a null check.
        /// </summary>
        private SoundEffectInstance Di, Ei, Fi, Li;
        private AudioEmitter emitter;
        private AudioListener listener;
        private TargetCamera3D camera;
        public EngineSoundComponent()
        {
            // MasterVolume is a global XNA setting, so constructing any instance resets every
            // sound effect to full volume.
            SoundEffect.MasterVolume = 1.0f;
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            if ((manager as IObjectManager) != null)
            {
                // Lookup order is AI driver, then ghost, then player; isPlayer is set only when
                // both earlier lookups find nothing.
                controller = ParentObject.Components.GetComponent<GI_RaceDriverAIController>(false);
                if (controller == null)
                {
                      controller = ParentObject.Components.GetComponent<GhostInputController>(false);
                      if (controller == null)
                      {
                          controller = ParentObject.Components.GetComponent<PlayerControl>(true);
                          isPlayer=true;
                      }
                }
                // The cast is needed because the update reads TargetPosition to aim the listener.
                camera = (TargetCamera3D)Application.SunBurn.GetManager<GTAttack.Camera.ICameraManager>(true).ActiveCamera;
          
            }
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            // isPlayer must be known here because the two extra player loops are loaded only in
            // this method.
            controller = ParentObject.Components.GetComponent<PlayerControl>(false);
            if (controller != null)
            {
                isPlayer = true;
            }
            emitter = new AudioEmitter();
            listener = new AudioListener();
            listener.Up = Vector3.Up;
            
            F = Application.ContentManager.Load<SoundEffect>("CarSounds/CanEngine_F");
            L = Application.ContentManager.Load<SoundEffect>("CarSounds/CanEngine_L");
            Fi = F.CreateInstance();
            Li = L.CreateInstance();
            Fi.IsLooped = true;
            Li.IsLooped = true;
            Fi.Volume=1;
            Li.Volume=1;
            Fi.Apply3D(listener, emitter);
            Li.Apply3D(listener, emitter);
            if (isPlayer)
            {
                D = Application.ContentManager.Load<SoundEffect>("CarSounds/CanEngine_D");
                E = Application.ContentManager.Load<SoundEffect>("CarSounds/CanEngine_E");
                Di = D.CreateInstance();
                Ei = E.CreateInstance();
                Di.IsLooped = true;
                Di.Volume=1;
                Ei.Volume = 1;
                Ei.IsLooped = true;
                Di.Apply3D(listener, emitter);
                Ei.Apply3D(listener, emitter);
            }
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is ObjectManager)
            {
                // Li's state stands for both F and L, since they are always started, paused and
                // resumed together; Di stands for D and E in the same way.
                if (Li.State == SoundState.Playing)
                {
                    Li.Stop();
                    Fi.Stop();
                }
                if (isPlayer)
                {
                    if (Di.State == SoundState.Playing)
                    {
                        Di.Stop();
                        Ei.Stop();
                    }
                }
            }
            firstupdate = true;
            controller = null;
        }

        /// <summary>
        /// The instances made when the component was added are released; adding it again makes new ones.
        /// </summary>
        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
            Fi.Dispose();
            Li.Dispose();
            if (Di != null)
            {
                Di.Dispose();
                Ei.Dispose();
            }
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            if (firstupdate)
            {
                firstupdate = false;
                Fi.Play();
                Li.Play();
                if (isPlayer)
                {
                    Di.Play();
                    Ei.Play();
                }
            }
            emitter.Position = ParentObject.World.Translation;
            listener.Position=camera.Position;
            if (!isPlayer)
            {
                Vector3 dist=listener.Position - emitter.Position ;
                // 5625 is 75 squared, so a non-player car more than 75 units from the camera is
                // paused. The update then returns before orientation and pitch are touched, and
                // the squared comparison avoids a square root.
                if (dist.LengthSquared() > 5625)
                {                
                    if (isPlaying == true)
                    {
                        isPlaying = false;
                        Fi.Pause();
                        Li.Pause();
                      
                    }
                    return;
                }
                else
                {
                    if (isPlaying == false)
                    {
                        isPlaying = true;
                        Fi.Resume();
                        Li.Resume();
                    }
                }
            }
            emitter.Forward = ParentObject.World.Forward;
            emitter.Up = ParentObject.World.Up;
            listener.Forward = camera.TargetPosition - camera.Position;
            listener.Forward = Vector3.Normalize(listener.Forward);
            // speed is a third of the MPH value. Each band rescales it to a 0-to-1 ramp that
            // restarts at 20, 45, 75 and 100, so pitch climbs within a band and drops at each
            // boundary. Above 100 the ramp spans 35 and is clamped to 1. Example: 90 MPH gives
            // speed 30 and p = (30 - 20) / 25 = 0.4.
            float speed = controller.GetCurrentMPH() / 3.0f;
            float p=0;
            if (speed < 20)
            {
                p = Math.Abs(speed / 20f);
            }

            else if (speed < 45)
            {
               p = (speed - 20) / 25f;
            }
            else if (speed < 75)
            {
                p = (speed - 45) / 30f;
            }
            else if (speed < 100)
            {
                p = (speed - 75) / 25f;
            }
            else
            {
                p = MathHelper.Clamp((speed - 100.0f) / 35f,0,1);
            }
            // Continuing the example, a throttle of 0.5 gives p = 0.2, and p * 2 - 1 turns that
            // into a pitch of -0.6 within XNA's -1 to 1 range.
            p *= Math.Abs(controller.GetThrottle());
            ApplySound(p*2-1);
        }
        /// <summary>
        /// Apply3D runs every update so each instance picks up the emitter and listener positions
        /// moved this frame.
        /// </summary>
        private void ApplySound(float pitch)
        {
            Fi.Pitch=pitch;
            Fi.Apply3D(listener, emitter);
            Li.Pitch=pitch;
            Li.Apply3D(listener, emitter);
            if (isPlayer)
            {
                Di.Pitch = pitch;
                Di.Apply3D(listener, emitter);
                Ei.Pitch = pitch;
                Ei.Apply3D(listener, emitter);
            }
        }
    }
}

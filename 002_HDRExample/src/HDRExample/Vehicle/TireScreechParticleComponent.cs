using System;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework;
using BEPUVehiclePlugin;
using Microsoft.Xna.Framework.Audio;
using GTAttack.Camera;
using GTAttack.Core;
using BEPUPlugin.Components;
using GTAttack.Particles;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// Per-wheel effect: shows tire smoke and plays a looped skid sound while the chassis slides
    /// fast and the wheel has ground support.
    /// </summary>
    public class TireScreechParticleComponent : BaseComponentAutoSerialization<ISceneEntity>
    {
        private ParticleSystem system;
        private ParticleTrigger trigger;
        private Matrix translation;
        private BaseBEPUEntity rigid;


        private SoundEffect effect;
        private SoundEffectInstance instance;
        private AudioEmitter emitter;
        private AudioListener listener;
        private TargetCamera3D camera;
        private bool isPlaying = false;

        private TrackManager trackmanager;

        Vector3 direction = Vector3.Zero;
        public TireScreechParticleComponent()
        {
            trigger = new ParticleTrigger();
            system = new ParticleSystem();

            //clone it so it's a different one
            system.Effect = HDRGame.CarParticles.Effect.DeepCopy();
            // The copy gives each wheel its own effect, so toggling Emitters[0].Enabled in
            // OnUpdate affects only this wheel.
            system.Effect.Emitters[0].BillboardStyle = ProjectMercury.BillboardStyle.Velocity;
            
            //inside the parent system, set the transform mode to "global" (like sounds, acutally moving back and forth relative to the trigger is not a feature)
            trigger.TransformMode = ParticleTransformMode.Global;

            //the average particles per second, particles are distributed over an average duration
            trigger.ParticlesPerSecond = 50;

            //inside the parentsystem, because "Gloabl" refers that the parent (in our case the trigger, translate the particles properly into world coordinates
            trigger.ParticleSystem = system;

            // Multiplied after the wheel's World matrix, this offset is applied in world space:
            // particles appear 0.5 units below the wheel origin along world Y.
            translation = Matrix.CreateTranslation(new Vector3(0f, -0.5f, 0f));

            effect = Application.ContentManager.Load<SoundEffect>("CarSounds/Car_skid");
            instance = effect.CreateInstance();
            instance.IsLooped = true;
            instance.Volume = 1;
            emitter = new AudioEmitter();
            listener = new AudioListener();
            listener.Up = Vector3.Up;

            camera = (TargetCamera3D)Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera;           
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            // if submited to objectmanager get reference to rigidbody and trackmanager
            // then submit system to particle system manager
            if (manager is ObjectManager)
            {
                // Precondition: the parent is a BEPUWheel whose vehicle's parent holds a BEPUBox.
                // Any other parent throws here.
                rigid = (ParentObject as BEPUWheel).VehicleComponent.ParentObject.Components.GetComponent<BEPUBox>(true);
                trackmanager = Application.SunBurn.GetManager<TrackManager>(true);

                Application.SunBurn.GetManager<ParticleSystemManager>(true).SubmitParticleSystem(system);
                //needs submitting of the trigger to the object manager to fully work
                Application.SunBurn.ObjectManager.Submit(trigger);
                // Re-read here so the listener follows the camera that is active at submission,
                // not the one from construction.
                camera = (TargetCamera3D)Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera;
            }
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);

            // Remove reference to trackmanager if remove from ObjectManager
            if (manager is ObjectManager)
            {
                trackmanager = null;

                if (isPlaying)
                {
                    // The instance is looped, so it must be stopped explicitly or it keeps
                    // sounding after removal.
                    instance.Stop();
                }
                isPlaying = false;
                // The trigger and the smoke stop with the wheel.
                Application.SunBurn.ObjectManager.Remove(trigger);
                system.Effect.Emitters[0].Enabled = false;
            }
        }

        public override void OnUpdate(Microsoft.Xna.Framework.GameTime gametime)
        {
            base.OnUpdate(gametime);

            trigger.World = ParentObject.World * translation;

            //controls when particle system should be enabled
            direction = rigid.LinearVelocity;
            // Squared speed: 1500 corresponds to about 38.7 units/s.
            float speedSquared = direction.LengthSquared();
            // At rest this produces NaN. The speed test below already rejects that case.
            direction.Normalize();
            // Cosine between the travel direction and the chassis forward. |cosine| < 0.9995 means
            // more than about 1.8 degrees off the forward/backward axis, which counts as sliding.
            float cosine = Vector3.Dot(direction, rigid.ParentObject.World.Forward);

            //HIGH MAGICAL NUMBAH
            if (speedSquared > 1500 && cosine < 0.9995f && cosine > -0.9995f && (ParentObject as BEPUWheel).Wheel.HasSupport && !trackmanager.RacePaused)
            {
                //enable particle system
                system.Effect.Emitters[0].Enabled = true;

                emitter.Position = ParentObject.World.Translation;
                listener.Position = camera.Position;
                Vector3 dist   = listener.Position - emitter.Position;

                // 5625 is 75 squared. Beyond 75 units from the camera, only the sound stops; smoke
                // stays enabled because Enabled was set above.
                if (dist.LengthSquared() > 5625)
                {
                    if (isPlaying)
                    {
                        instance.Stop();
                        isPlaying = false;
                    }
                    return;
                }

                emitter.Forward = ParentObject.World.Forward;
                emitter.Up = ParentObject.World.Up;
                listener.Forward = (camera.TargetPosition - camera.Position);
                listener.Forward = Vector3.Normalize(listener.Forward);
                instance.Apply3D(listener, emitter);

                // Play only on the transition, so the loop is not restarted every frame.
                if (!isPlaying)
                {
                    instance.Play();
                    isPlaying = true;
                }
            }
            //disable particle system
            else
            {
                system.Effect.Emitters[0].Enabled = false;
                if (isPlaying)
                {
                    instance.Stop();
                    isPlaying = false;
                }
            }

        }
    }
}

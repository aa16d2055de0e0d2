/*
 * A projectile that inverts the controls of the car it hits. A static pool of four entities, each
 * holding one of these components with updates turned off, is built on the first getInstance call.
 * Each component deep-copies a shared particle effect, sets its first emitter to directional
 * billboards and submits its own particle system. On collision, a shield or absorb hit just ends
 * the projectile. A hit on a car that is not ghost-controlled sets its controls inverted. Every
 * handled hit sets lifespan to 0.
 */
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using GTAttack.Core;
using GTAttack.Particles;
using Microsoft.Xna.Framework;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;

namespace HDRExample.Vehicle
{
    public class InvertControlsParticleComponent : ProjectileBase
    {
        public static SceneEntity[] Pools;

        public static SceneEntity getInstance(int index)
        {
            // The first call builds all four pooled entities, and index must be 0 to 3.
            if (Pools == null)
            {
                

                Pools = new SceneEntity[4];


                for (int i = 0; i < 4; i++)
                {

                    Pools[i] = new SceneEntity();
                    Pools[i].Components.Add(new InvertControlsParticleComponent());
                    Pools[i].UpdateType = UpdateType.None;

                }
            }

            return Pools[index];
        }

        public InvertControlsParticleComponent()
        {

            WeaponType = Weapons.InvertControls;

            trigger = new ParticleTrigger();
            system = new ParticleSystem();
            // Deep-copied so that changing the emitter on the next line affects only this
            // component's copy.
            system.Effect = HDRGame.InvertControlsParticles.Effect.DeepCopy();

            system.Effect.Emitters[0].BillboardStyle = BillboardStyle.Directional;

            Application.SunBurn.GetManager<ParticleSystemManager>(true).SubmitParticleSystem(system);

            trigger.TransformMode = ParticleTransformMode.Local;
            trigger.ParticlesPerSecond = 30;
            trigger.ParticleSystem = system;




        }

        public override void OnAddedToParentObject()
        {

            base.OnAddedToParentObject();

            // Attached when added to a parent and detached on removal using the same generic
            // method instance.
            sphereobject.CollisionDetected += OnCollision<EntityCollidable>;

        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();

            sphereobject.CollisionDetected -= OnCollision<EntityCollidable>;

        }

        public void OnCollision<EntityCollidable>(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {


            if (ShieldComponent.isShieldCollision(other))
            {

                lifespan = 0;
                return;
            }

            if (AbsorbComponent.isAbsorbCollision(other, WeaponType))
            {
                lifespan = 0;
                return;
            }


            // Collidables without a car controller leave the projectile alive.
            var ctrl = trackmanager.getOtherController(other);
            if (ctrl == null)
            {
                return;
            }

            // Ghost-controlled cars are not inverted, but the projectile still ends.
            if (!(ctrl is GhostInputController))
            {
                ctrl.IsControlsInverted = true;
            }
            lifespan = 0;
        }



    }
}

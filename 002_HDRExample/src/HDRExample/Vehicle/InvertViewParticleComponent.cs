/*
 * Invert-view projectile: a pooled scene entity whose component carries its own particle system
 * and, on hitting another racer, flips that racer's controls. On its first call, getInstance
 * builds four pooled entities and then hands them out by index. Each component deep-copies the
 * shared particle effect so the stretched billboard setting stays local, and it submits its system
 * to the particle manager at construction. The collision handler is attached and detached along
 * with the parent object, and it ends the projectile by zeroing lifespan.
 */
using BEPUphysics;
using BEPUphysics.Collidables;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using GTAttack.Particles;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework;
using GTAttack.Core;
using BEPUPlugin.Components;

namespace HDRExample.Vehicle
{
    public class InvertViewParticleComponent : ProjectileBase
    {
        public static SceneEntity[] Pools;
        public static SceneEntity getInstance(int index)
        {
            if (Pools == null)
            {
                Pools = new SceneEntity[4];
                for (int i = 0; i < 4; ++i)
                {
                    Pools[i] = new SceneEntity();
                    Pools[i].Components.Add(new InvertViewParticleComponent());
                    Pools[i].UpdateType = UpdateType.Always;
                }
            }
            // The index must be 0 to 3; any other value throws IndexOutOfRangeException.
            return Pools[index];
        }

        public InvertViewParticleComponent()
        {
           this.WeaponType = Weapons.InvertView;
            trigger = new ParticleTrigger();

            system = new ParticleSystem();
            // DeepCopy keeps the emitter change below from reaching the shared HDRGame effect or
            // the other pooled instances.
            system.Effect = HDRGame.InvertViewParticles.Effect.DeepCopy();
	        system.Effect.Emitters[0].BillboardStyle = ProjectMercury.BillboardStyle.StretchedLarge; 

            Application.SunBurn.GetManager<ParticleSystemManager>(true).SubmitParticleSystem(system);
            trigger.TransformMode = ParticleTransformMode.Local;
            trigger.ParticlesPerSecond = 30;
            trigger.ParticleSystem = this.system;
    
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            this.sphereobject.CollisionDetected += this.OnCollision;

        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
            this.sphereobject.CollisionDetected -= this.OnCollision;
        }

        public void OnCollision<EntityCollidable>(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            //hit third person shield that is activated
            if (ShieldComponent.isShieldCollision(other))
            {
                lifespan = 0;
                return;
            }
            //hit an absorb shield
            if (AbsorbComponent.isAbsorbCollision(other, this.WeaponType))
            {
                lifespan = 0;
                return;
            }
           
           
           RaceDriverAbstractController racedriver = trackmanager.getOtherController(other);
           // A hit on something that has no racer controller leaves lifespan untouched, so the
           // projectile keeps flying.
           if (racedriver == null)
                return;
            // Ghost controllers are never inverted, but the projectile is still spent on them.
            if (!(racedriver is GhostInputController))
            {
                racedriver.IsInverted = true;
            }
            lifespan = 0;
        }
    }
}

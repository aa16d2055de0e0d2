/*
 * Projectile that resets another racer's lap through the track manager when its collision sphere
 * hits that racer's car, and emits a particle trail. Four scene entities, each carrying one
 * instance, are built lazily on first request and handed out by index. Collision handling is
 * attached when the component joins an entity and detached when it leaves.
 */
using BEPUPlugin;
using GTAttack.Core;
using GTAttack.Particles;
using SynapseGaming.LightingSystem.Rendering;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUphysics.Collidables.MobileCollidables;

namespace HDRExample.Vehicle
{
    public class ResetLapParticleComponent : ProjectileBase
    {
        public static SceneEntity[] Pools;

        /// <summary>
        /// The first call builds all four entities, so valid indexes are 0 to 3.
        /// </summary>
        public static SceneEntity getInstance(int index)
        {
            if (Pools == null)
            {
                Pools = new SceneEntity[4];
                for (int i = 0; i < 4; i++)
                {
                    Pools[i] = new SceneEntity();
                    Pools[i].Components.Add(new ResetLapParticleComponent());
                    Pools[i].UpdateType = SynapseGaming.LightingSystem.Core.UpdateType.None;
                }
            }
            return Pools[index];
        }

        public ResetLapParticleComponent()
        {
            WeaponType = Weapons.ResetLap;

            trigger = new ParticleTrigger();
            system = new ParticleSystem();
            // The deep copy gives each instance its own effect, so the billboard change below
            // touches only this copy.
            system.Effect = HDRGame.ResetLapParticles.Effect.DeepCopy();
            system.Effect.Emitters[0].BillboardStyle = ProjectMercury.BillboardStyle.VelocityAligned;
           
            Application.SunBurn.GetManager<ParticleSystemManager>(true).SubmitParticleSystem(system);

            trigger.TransformMode = ParticleTransformMode.Local;
            trigger.ParticlesPerSecond = 30;
            trigger.ParticleSystem = system;
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            sphereobject.CollisionDetected += OnCollision;
        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
            // Removing the handler that was added on attach keeps a reused entity from running
            // OnCollision twice per hit.
            sphereobject.CollisionDetected -= OnCollision;
        }

        public void OnCollision<EntityCollidable>(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            // Shield and absorb hits end the projectile without resetting anyone's lap.
            if (ShieldComponent.isShieldCollision(other))
            {
                lifespan = 0;
                return;
            }
            if (AbsorbComponent.isAbsorbCollision(other,WeaponType))
            {
                lifespan = 0;
                return;
            }

            RaceDriverAbstractController drivercontroller = trackmanager.getOtherController(other);
            // A hit on anything that is not a racer leaves the projectile alive.
            if (drivercontroller == null)
                return;
            // Ghost controllers are never reset, but the projectile is still used up.
            if (!(drivercontroller is GhostInputController))
            {
                trackmanager.ResetLap(drivercontroller.TrackManagerID);
            }
            lifespan = 0;
        }

    }
}

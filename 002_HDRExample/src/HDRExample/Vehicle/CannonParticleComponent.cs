/*
 * Implements a cannon projectile that draws with its own copy of a shared particle effect and
 * shoves the car it hits with a random impulse. getInstance lazily builds a static pool of four
 * manually updated scene entities, each carrying one of these components, and hands them out by
 * index. Attaching the component to its entity subscribes OnCollision to the physics sphere's
 * collision event, and removing it unsubscribes. Hits on a shield, an absorber or any car
 * controller end the projectile by zeroing lifespan; only cars that are not ghosts get pushed.
 */
using System;

using Microsoft.Xna.Framework;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

using BEPUphysics.Collidables;

using GTAttack.Particles;
using GTAttack.Core;

using ProjectMercury;
using ProjectMercury.Emitters;

namespace HDRExample.Vehicle
{
    public class CannonParticleComponent : ProjectileBase
    {
        public static SceneEntity[] Pools = null;
        /// <summary>
        /// The first call fills Pools with four entities; index must be 0 to 3, or the array access
        /// throws. Pools is static, so every caller shares these same four entities.
        /// </summary>
        public static SceneEntity getInstance(int index)
        {
            if (Pools == null)
            {
                Pools = new SceneEntity[4];
                for (int i = 0; i < 4; i++)
                {
                    Pools[i] = new SceneEntity();
                    Pools[i].Components.Add(new CannonParticleComponent());
                    Pools[i].UpdateType = UpdateType.Manual;
                }
            }
            return Pools[index];
        }

        #region varaibles

        private Vector3 impulse;

        #endregion

        #region Constructor

        public CannonParticleComponent() : base()
        {
            WeaponType = Weapons.Cannon;

            this.trigger = new ParticleTrigger();
            this.system = new ParticleSystem();
            // Each component works on a deep copy of the shared cannon effect, and its first
            // emitter's billboards use the Velocity style.
            this.system.Effect = HDRGame.CannonParticles.Effect.DeepCopy();
            this.system.Effect.Emitters[0].BillboardStyle = BillboardStyle.Velocity;

            Application.SunBurn.GetManager<ParticleSystemManager>(true).SubmitParticleSystem(this.system);
            // The trigger emits 30 particles per second into this component's own system, in local
            // transform mode.
            this.trigger.TransformMode = ParticleTransformMode.Local;
            this.trigger.ParticlesPerSecond = 30;
            this.trigger.ParticleSystem = this.system;

            Random r = new Random();
            // Each axis gets a value in [0, 100000), since NextDouble returns values in [0, 1).
            impulse = new Vector3((float)r.NextDouble() * 100000, (float)r.NextDouble() * 100000, (float)r.NextDouble() * 100000);
        }
        #endregion

        #region Create and Destroy

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            // A new delegate is built again for the removal below; C# delegates compare equal by
            // target and method, so that -= detaches the handler added here.
            this.sphereobject.CollisionDetected += new BEPUphysics.Collidables.Events.InitialCollisionDetectedEventHandler<BEPUphysics.Collidables.MobileCollidables.EntityCollidable>(this.OnCollision<BEPUphysics.Collidables.MobileCollidables.EntityCollidable>);
        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
            this.sphereobject.CollisionDetected -= new BEPUphysics.Collidables.Events.InitialCollisionDetectedEventHandler<BEPUphysics.Collidables.MobileCollidables.EntityCollidable>(this.OnCollision<BEPUphysics.Collidables.MobileCollidables.EntityCollidable>);
        }
        #endregion

        #region Events

        /// <summary>
        /// Shield and absorb hits end the projectile without pushing anything. Something with no
        /// controller is ignored, and the projectile keeps flying. A ghost controller is not
        /// pushed, but the projectile still ends.
        /// </summary>
        public void OnCollision<EntityCollidable>(EntityCollidable sender, Collidable other, BEPUphysics.NarrowPhaseSystems.Pairs.CollidablePairHandler pair)
        {
            if (ShieldComponent.isShieldCollision(other))
            {
                this.lifespan = 0;
                return;
            }

            if (AbsorbComponent.isAbsorbCollision(other, this.WeaponType))
            {
                this.lifespan = 0;
                return;
            }

            RaceDriverAbstractController cont = trackmanager.getOtherController(other);
            if (cont == null)
            {
                return;
            }
            if (!(cont is GhostInputController))
            {
                Random r = new Random();
                // A fresh random impulse is drawn for each hit, so every push has non-negative X,
                // Y and Z, each below 100000.
                impulse = new Vector3((float)r.NextDouble() * 100000, (float)r.NextDouble() * 100000, (float)r.NextDouble() * 100000);
                // The impulse goes to the hit car's BEPUBox physics body.
                cont.ParentObject.Components.GetComponent<BEPUPlugin.Components.BEPUBox>(true).PhysicsEntity.ApplyLinearImpulse(ref impulse);

                PlayerControl control = cont.ParentObject.Components.GetComponent<PlayerControl>(false);
                if (control != null)
                {
                    // DisableReset is called only for cars carrying a PlayerControl component.
                    control.DisableReset();
                }
            }
            this.lifespan = 0;
        }
        #endregion
    }
}

/*
 * A mine projectile: a particle trail and collision sphere that stay fixed where the mine was
 * submitted and last 25 seconds. When the mine hits a non-ghost car, it knocks that car with a
 * random impulse. A static pool of four pre-built entities hands out instances by index. Each
 * update the base class moves the entity forward and counts down its lifespan, and this class then
 * snaps the entity back to the stored matrix.
 */
using System;
using SynapseGaming.LightingSystem.Rendering;
using GTAttack.Particles;
using GTAttack.Core;
using BEPUPlugin;
using BEPUPlugin.Components;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUphysics.Collidables.MobileCollidables;
using SynapseGaming.LightingSystem.Components;
using BEPUphysics;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework;
using BEPUVehiclePlugin;

namespace HDRExample.Vehicle
{
    public class MineParticleComponent : ProjectileBase
    {
        private Vector3 impulse;
        private Matrix staticmatrix;
        public static SceneEntity[] Pools;
        /// <summary>
        /// Builds four pooled entities on the first call, each with its own mine component and
        /// synchronous updates; index must be 0 to 3.
        /// </summary>
        public static SceneEntity getInstance(int index)
        {
            if (Pools == null)
            {
                int numberofPlrs = 4;
                Pools = new SceneEntity[numberofPlrs];
                for (int Count = 0; Count < numberofPlrs; Count++)
                {
                    Pools[Count] = new SceneEntity();
                    Pools[Count].Components.Add(new MineParticleComponent());
                    Pools[Count].UpdateType = SynapseGaming.LightingSystem.Core.UpdateType.Synchronous;
                }
            }
            return Pools[index];
        }
        public MineParticleComponent()
            : base()
        {
            WeaponType = Weapons.Mine;
            trigger = new ParticleTrigger();
            system = new ParticleSystem();
            // The deep copy lets the billboard style change here without altering the shared mine
            // effect.
            system.Effect = HDRGame.MineParticles.Effect.DeepCopy();
            system.Effect.Emitters[0].BillboardStyle = ProjectMercury.BillboardStyle.Velocity;
            Application.SunBurn.GetManager<ParticleSystemManager>(true).SubmitParticleSystem(system);
            trigger.TransformMode = ParticleTransformMode.Local;
            trigger.ParticlesPerSecond = 30;
            trigger.ParticleSystem = system;
            Random ran = new Random();
            // Each axis gets a random value in [0, 100000), since NextDouble returns [0, 1).
            impulse = new Vector3((float)ran.NextDouble() * 100000, (float)ran.NextDouble() * 100000, (float)ran.NextDouble() * 100000);
            lifespan = 25000;
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            sphereobject.CollisionDetected += this.OnCollision<EntityCollidable>;
        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
            sphereobject.CollisionDetected -= this.OnCollision<EntityCollidable>;
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            trigger.World = ParentObject.World;
            staticmatrix = ParentObject.World;
            // Runs after the base, so it replaces the base's 2000 ms lifespan with 25000 ms less
            // DeltaTime.
            lifespan = 25000 - DeltaTime;
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            // Undoes the forward step the base applied this update, keeping the mine and its trail
            // at the submitted position.
            ParentObject.World = staticmatrix;
            trigger.World = staticmatrix;
        }

        public void OnCollision<EntityCollidable>(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            // Setting lifespan to 0 does not remove the mine at once; the base removes it on a
            // later update once the countdown falls below zero.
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
            RaceDriverAbstractController controller = trackmanager.getOtherController(other);
            if (controller == null)
            {
                // Contacts with anything that has no car controller are ignored, and the mine
                // stays.
                return;
            }
            if (!(controller is GhostInputController))
            {
                // Ghost cars are not pushed but still use up the mine. Other cars get a fresh
                // random impulse on their physics box, and for the player DisableReset is also
                // called.
                Random ran = new Random();
                impulse = new Vector3((float)ran.NextDouble() * 100000, (float)ran.NextDouble() * 100000, (float)ran.NextDouble() * 100000);
                controller.ParentObject.Components.GetComponent<BEPUBox>(true).PhysicsEntity.ApplyLinearImpulse(ref impulse);
                PlayerControl player = controller.ParentObject.Components.GetComponent<PlayerControl>(false);
                if (player != null)
                {
                    player.DisableReset();
                }
            }
            lifespan = 0;
        }
    }
}

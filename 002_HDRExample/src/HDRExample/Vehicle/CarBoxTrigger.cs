/*
 * Turns a box trigger carried by an AI car into a threat sensor. When another car's collidable
 * touches the trigger, that car's controller is registered as a front threat with this car's
 * AIWeaponComponent. It is unregistered when the contact ends. Handlers are attached when the
 * component is submitted to the ObjectManager and detached on removal. OnUpdate fetches the hull
 * and AI controller again on the first update, and whenever the hull is still missing.
 */
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUPlugin.Components;
using GTAttack.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using System.Runtime.Serialization;

namespace HDRExample.Vehicle
{
    public class CarBoxTrigger : CarTriggerBase
    {

        /// <summary>
        /// Null when the parent object has no AI driver, and then the collision handler does
        /// nothing.
        /// </summary>
        protected GI_RaceDriverAIController AIController;

        private bool firstupdate = true;

        private BEPUBox hull;



        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            if (manager is ObjectManager)
            {
                AIController = ParentObject.Components.GetComponent<GI_RaceDriverAIController>(false);
                hull = ParentObject.Components.GetComponent<BEPUBox>(false);
                // The same generic method instances are removed in OnRemovedFromManager, which is
                // what lets the -= detach them.
                trigger.CollisionDetected += OnCollision<EntityCollidable>;
                trigger.CollisionEnded += OnCollisionEnded<EntityCollidable>;


            }
        }
        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is ObjectManager)
            {
                AIController = null;
                hull = null;
                trigger.CollisionDetected -= OnCollision<EntityCollidable>;
                trigger.CollisionEnded -= OnCollisionEnded<EntityCollidable>;
            }
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            // Fetching again here picks up components that were not found at submission time,
            // because that lookup passed false.
            if (hull == null || firstupdate)
            {
                hull = ParentObject.Components.GetComponent<BEPUBox>(true);
                AIController = ParentObject.Components.GetComponent<GI_RaceDriverAIController>(false);
                firstupdate = false;
            }

        }


        public void OnCollision<EntityCollidable>(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {

            if (AIController == null)
            {
                return;
            }

            // Collidables that do not belong to a car give a null controller and are ignored.
            var ctrl = TrackManager.getOtherController(other);
            if (ctrl == null)
            {
                return;
            }


            var aiweap = ParentObject.Components.GetComponent<AIWeaponComponent>(true);

            aiweap.RegisterFrontThreat(ctrl);


        }

        public void OnCollisionEnded<EntityCollidable>(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {

            // The contact end is ignored while the AI driver is inactive, so no unregistration
            // happens in that state.
            if (AIController == null || !AIController.IsActive())
            {
                return;
            }

            var ctrl = TrackManager.getOtherController(other);

            var aiweap = ParentObject.Components.GetComponent<AIWeaponComponent>(true);

            aiweap.UnRegisterFrontThreat(ctrl);

        }
    }
}

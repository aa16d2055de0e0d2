/*
 * Turns a scene object into a collectable playing card for poker races. When it is submitted to
 * the object manager outside a poker race, it takes its object out of the scene. In a poker race
 * it registers in a static per-Set registry, deals itself a random card into its own cloned effect
 * and listens for trigger collisions. A racer touching it passes the card to its card component.
 * The trigger then hides for ten seconds, counted in OnUpdate, and reappears with a fresh card.
 * OnRemovedFromManager undoes the registration and the collision subscription.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using BEPUPlugin.Components;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables.MobileCollidables;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using GTAttack.Core;

namespace HDRExample.Vehicle
{
    public class CardTriggerComponent : BaseComponentAutoSerialization<ISceneEntity>
    {
        /// <summary>
        /// Shared by every instance. Triggers are added to a list on submission and taken out on
        /// removal, but a list stays in the dictionary even when it becomes empty.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<HDRExample.Vehicle.CardTriggerComponent>> cardtriggers;
        private HDRExample.Vehicle.TrackManager trackmanager;
        private BEPUPlugin.Components.BEPUBoxTrigger trigger;
        /// <summary>
        /// True while the card is collected and hidden; collisions are ignored until OnUpdate
        /// clears it.
        /// </summary>
        public bool disable = false;
        /// <summary>
        /// Milliseconds accumulated since the card was collected.
        /// </summary>
        private float timer = 0;
        private Microsoft.Xna.Framework.Graphics.Effect effect = null;
        /// <summary>
        /// Card value 13 * y + x, with x in 0..12 and y in 0..3, so it ranges from 0 to 51.
        /// </summary>
        public int cardnumber = 0;
        private static System.Random random = null;
        /// <summary>
        /// Serialized group key: triggers with the same Set share one registry list, and the value
        /// is also passed to AddCard.
        /// </summary>
        [SynapseGaming.LightingSystem.Serialization.SerializeMember]
        public int Set
        {
            get;
            set;
        }
        public static System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<HDRExample.Vehicle.CardTriggerComponent>> CardTriggers
        {
            get
            {
                if (cardtriggers == null)
                {
                    cardtriggers = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<HDRExample.Vehicle.CardTriggerComponent>>();
                }
                return cardtriggers;
            }
        }
        public static System.Random Random
        {
            get
            {
                if (random == null)
                {
                    random = new System.Random();
                }
                return random;
            }
        }

        /// <summary>
        /// The next CardTriggers access creates a new empty dictionary.
        /// </summary>
        public static void ResetDictionary()
        {
            cardtriggers = null;
        }

        public CardTriggerComponent():base() 
        {
        }

        /// <summary>
        /// Called after the parent object has been added to a manager.
        /// </summary>
        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();           
        }        

        /// <summary>
        /// Called after the parent object has been submitted to a manager.
        /// </summary>
        /// <param name="manager">Manager.</param>
        public override void OnSubmittedToManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {          
            base.OnSubmittedToManager(manager);

            // Only submission to the object manager registers the card; other managers just run
            // the base logic.
            if (manager is ObjectManager)
            {
                if (HDRExample.HDRGame.raceStyle != Indiefreaks.AceOnSteroids.RaceStyle.Poker)
                {
                    // Outside poker races the card object leaves the scene, and nothing is
                    // registered or subscribed.
                    Application.SunBurn.ObjectManager.Remove(base.ParentObject as SynapseGaming.LightingSystem.Rendering.SceneEntity);
                    return;                
                }

                if (CardTriggers.ContainsKey(Set))
                {
                    CardTriggers[Set].Add(this);
                }
                else
                {
                    List<CardTriggerComponent> list = new List<CardTriggerComponent>();
                    list.Add(this);
                    CardTriggers.Add(Set, list);
                }

                trackmanager = Application.SunBurn.GetManager<TrackManager>();
                if (effect == null)
                {
                    // Clones the first mesh's effect once and assigns the copy back, so the XCo
                    // and YCo values set below apply to this card only and not to every object
                    // sharing the original effect.
                    effect = (base.ParentObject as SceneObject).RenderableMeshes[0].Effect = (base.ParentObject as SceneObject).RenderableMeshes[0].Effect.Clone();
                }
                int x = Random.Next(13); //Cardnumber
                int y = Random.Next(4); //Seed
                // Example: x = 4 and y = 2 give cardnumber 30. x and y themselves go to the effect
                // as XCo and YCo.
                cardnumber = 13 * y + x;
                effect.Parameters["XCo"].SetValue(x);
                effect.Parameters["YCo"].SetValue(y);
                (effect as IRenderableEffect).DoubleSided = true;

                // Requires a BEPUBoxTrigger on the same parent object; its CollisionDetected event
                // drives OnCollision.
                trigger = base.ParentObject.Components.GetComponent<BEPUBoxTrigger>();
                //Add the listener for collisions
                trigger.CollisionDetected += this.OnCollision;
            }
        }

        /// <summary>
        /// Called after the parent object has been removed from a manager.
        /// </summary>
        /// <param name="manager">Manager.</param>
        public override void OnRemovedFromManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {            
            base.OnRemovedFromManager(manager);

            if (manager is ObjectManager)
            {
                // Unsubscribes only for registered instances, matching submission, where non-poker
                // triggers returned before subscribing.
                if (CardTriggers.ContainsKey(Set))
                {
                    if (CardTriggers[Set].Contains(this))
                    {
                        CardTriggers[Set].Remove(this);
                        trigger.CollisionDetected -= this.OnCollision;
                    }
                }
            }
            trackmanager = null;
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            if (disable)
            {
                // ElapsedGameTime.Milliseconds is the millisecond part of the frame time, which
                // equals the whole frame length for frames under one second.
                timer += gametime.ElapsedGameTime.Milliseconds;
                // After 10000 ms the card reappears and is dealt a new value with the same formula
                // used on submission.
                if (timer > 10000)
                {
                    disable = false;
                    (base.ParentObject as SceneObject).Visibility = SynapseGaming.LightingSystem.Core.ObjectVisibility.Rendered;
                    int x = Random.Next(13);
                    int y = Random.Next(4);
                    cardnumber = 13 * y + x;
                    effect.Parameters["XCo"].SetValue(x);
                    effect.Parameters["YCo"].SetValue(y);
                }
            }
        }

        public void OnCollision<EntityCollidable>(EntityCollidable sender, Collidable other, BEPUphysics.NarrowPhaseSystems.Pairs.CollidablePairHandler pair) 
        {            
            if (disable)
            {
                return;
            }

            // Colliders that are not racers yield no controller and are ignored.
            RaceDriverAbstractController controller = trackmanager.getOtherController(other);
            if (controller == null)
            {
                return;
            }

            // Looks for AI, then player, then ghost card components, in that order; the first one
            // found receives the card.
            CardComponent carcard = controller.ParentObject.Components.GetComponent<AICardComponent>();
            if (carcard == null)
            {
                carcard = controller.ParentObject.Components.GetComponent<PlayerCardComponent>();
            }
            if(carcard == null)
            {
                carcard = controller.ParentObject.Components.GetComponent<GhostCardComponent>();
            }
            // AddCard runs first. A ghost consumes the card even when AddCard returns false, while
            // other racers hide it only when AddCard accepts it.
            if (carcard.AddCard(cardnumber,Set) || carcard is GhostCardComponent)
            {
                disable = true;
                (base.ParentObject as SceneObject).Visibility = SynapseGaming.LightingSystem.Core.ObjectVisibility.None;
                // Restarts the ten-second respawn countdown kept by OnUpdate.
                timer = 0;
            }
        }
    }
}

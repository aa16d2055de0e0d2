using System.Collections.Generic;
using System.Linq;
using BEPUPlugin.Components;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// Follows a parent car for a limited lifetime; its box trigger is registered in ShieldList
    /// while submitted so collisions against it can be recognized as shield hits.
    /// </summary>
    public class ShieldComponent : SynapseGaming.LightingSystem.Components.BaseComponentAutoSerialization<ISceneEntity>
    {
        /// <summary>
        /// Keeps track of how many shield components have been created.
        /// </summary>
        public static int ReferenceCount = 0;

        /// <summary>
        /// The BEPUBoxTrigger that is attached to the object's ParentObject.
        /// Kept to avoid the use of consistent GetComponents
        /// </summary>
        private BEPUPlugin.Components.BEPUBoxTrigger trigger;

        /// <summary>
        /// Holds the remaining lifetime of the shield (in milliseconds).
        /// When it drops below zero, the object is removed from the game.
        /// </summary>
        private float lifespan = 5000f;

        /// <summary>
        /// Time (in milliseconds) subtracted from the shield's lifetime when it is submitted.
        /// </summary>
        public int DeltaTime;

        /// <summary>
        /// Each index is corresponding to a shield object, which should
        /// be reused whenever possible.
        /// </summary>
        public static SceneEntity[] Pools;        

        /// <summary>
        /// The index of this shield component in creation order
        /// </summary>
        public int ID;

        public static List<BEPUBoxTrigger> ShieldList;

        private Matrix offset = Matrix.CreateTranslation(new Vector3(-.6f, 1.5f, 0f));

        public ISceneEntity Parent;

        /// <summary>
        /// Builds all four pooled shield entities on first call; index must be 0 to 3 or the array
        /// access throws.
        /// </summary>
        public static SceneEntity getInstance(int index)
        {
            if (Pools == null)
            {
                Pools = new SceneEntity[4];
                for (int i = 0; i < 4; i++)
                {
                    Pools[i] = CarFactory.ShieldInstance();

                    Pools[i].Components.Add(new BEPUPlugin.Components.BEPUBoxTrigger());
                    Pools[i].Components.Add(new ShieldComponent());
                    // Pooled entities do not update on their own until taken from the pool and
                    // submitted.
                    Pools[i].UpdateType = SynapseGaming.LightingSystem.Core.UpdateType.None;
                }
            }

            return Pools[index];
        }

        /// <summary>
        /// Constructor of ShieldComponent. Creates the ShieldList if this
        /// component is the first of its kind.
        /// </summary>
        public ShieldComponent()
            : base()
        {
            // The shared list is created only by the first instance ever built, so it is empty
            // until some shield is submitted.
            if (ReferenceCount == 0)
            {
                ShieldList = new List<BEPUBoxTrigger>();
            }
            ID = ReferenceCount++;
        }

        /// <summary>
        /// This method is called when the shield is added to its parent object.
        /// It is also an opportunity to locate other components and
        /// add event handlers.
        /// </summary>
        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject(); //Calls parent's method, will be useful if there are multiple components of the same object.
            trigger = ParentObject.Components.GetComponent<BEPUPlugin.Components.BEPUBoxTrigger>(true); //this will search the component's parent object (a sceneentity). true to recursive search (searches the child objects).

            (ParentObject as SceneObject).Visibility = SynapseGaming.LightingSystem.Core.ObjectVisibility.RenderedAndCastShadows;
        }

        /// <summary>
        /// Submited to game loop
        /// </summary>
        /// <param name="manager"></param>
        public override void OnSubmittedToManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            if (manager is SynapseGaming.LightingSystem.Rendering.ObjectManager)
            {
                // A shield submitted with DeltaTime already elapsed gets that much less than the
                // full 5000 ms; a DeltaTime of 1200 leaves 3800 ms.
                lifespan = 5000 - DeltaTime;

                // Only submission to the ObjectManager registers the trigger, so other managers do
                // not add duplicate entries.
                ShieldList.Add(trigger);
            }

        }

        /// <summary>
        /// Component removed from ParentObject
        /// </summary>
        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();

            trigger = null;
            Parent = null;
        }

        /// <summary>
        /// Keeps the shield positioned relative to its parent and counts down its lifetime.
        /// Removed from the game when the lifetime runs out.
        /// </summary>
        /// <param name="gametime">The gametime passed to the game loop.</param>
        public override void OnUpdate(GameTime gametime)
        {            
            base.OnUpdate(gametime);                       
            // Offset is applied in the parent's local space, keeping the shield 1.5 units up and
            // 0.6 back from the car as it turns.
            ParentObject.World = offset * Parent.World;   

            lifespan -= (float)gametime.ElapsedGameTime.TotalMilliseconds;
            if (lifespan < 0)
            {
                // The trigger leaves the list before the entity is removed, so collisions after
                // expiry are no longer treated as shield hits.
                ShieldList.Remove(trigger);
                GTAttack.Core.Application.SunBurn.ObjectManager.Remove((SceneEntity)ParentObject);
            }
        }

        /// <summary>
        /// True when the collidable belongs to any currently active shield trigger; false before
        /// any shield exists or for non-broad-phase collidables.
        /// </summary>
        public static bool isShieldCollision(BEPUphysics.Collidables.Collidable other)
        {
            if (ShieldList != null)
            {
                BEPUphysics.BroadPhaseEntries.BroadPhaseEntry bro = other as BEPUphysics.BroadPhaseEntries.BroadPhaseEntry;
                if (bro != null)
                {
                    for (int i = 0; i < ShieldList.Count; i++)
                        if (ShieldList[i] == bro.ParentComponent)
                            return true;
                }
            }
            return false;
        }
    }
}

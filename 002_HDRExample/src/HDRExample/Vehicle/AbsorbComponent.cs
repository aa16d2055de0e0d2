using System.Collections.Generic;
using System.Linq;
using BEPUphysics.BroadPhaseEntries;
using BEPUphysics.CollisionRuleManagement;
using GTAttack.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using GTAttack.Core;
using SynapseGaming.LightingSystem.Effects;
using BEPUPlugin.Components;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// Component for the trigger shape and collidable box that is displayed any time a block is placed
    /// </summary>
    public class AbsorbComponent : BaseComponentAutoSerialization<ISceneEntity>
    {
        #region Manufacturing

        /// <summary>
        /// Four pooled block entities, built on the first getInstance call; index must be 0 to 3 or
        /// the array lookup throws.
        /// </summary>
        public static SceneEntity[] Pools;

        public static SceneEntity getInstance(int index)
        {
            if (Pools == null)
            {
                Pools = new SceneEntity[4];

                for (int i = 0; i < 4; ++i)
                {
                    Pools[i] = CarFactory.AbsorbInstance();
                    // The trigger is added before AbsorbComponent so that OnAddedToParentObject
                    // can find it on the parent.
                    Pools[i].Components.Add(new BEPUBoxTrigger());
                    Pools[i].Components.Add(new AbsorbComponent());
                    Pools[i].UpdateType = UpdateType.None;
                }

            }
            return Pools[index];
        }

        #endregion
        /// <summary>
        /// Milliseconds, counted down by elapsed game time; 5000 is five seconds.
        /// </summary>
        public float lifespan = 5000f;
        private BEPUBoxTrigger trigger;

        public static int ReferenceCount = 0;

        public int ID;

        /// <summary>
        /// Milliseconds already used up at submission; with DeltaTime 1000 the block lives 4000 ms.
        /// </summary>
        public int DeltaTime;

        /// <summary>
        /// Applied before Parent.World, so the block sits at (-0.6, 1.5, 0) in the parent's local
        /// space and follows it.
        /// </summary>
        Matrix offset = Matrix.CreateTranslation(new Vector3(-0.6f, 1.5f, 0f));

        /// <summary>
        /// Constructor for the component which handles setting the ID, along with setting a new
        /// tracking list if there aren't any references yet
        /// </summary>
        public AbsorbComponent()
        {
            // The list is created only while ReferenceCount is zero; setting the count back to
            // zero replaces the list and drops every tracked trigger.
            if (ReferenceCount == 0)
            {
                AbsorbList = new List<BEPUBoxTrigger>();
            }

            ID = ReferenceCount++;
        }

        /// <summary>
        /// Called when the component is added to a parent object.  In this case, sets a reference
        /// to the object's trigger component and sets its visibility to visible.
        /// </summary>
        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();

            // Null here if the parent has no BEPUBoxTrigger yet.
            trigger = ParentObject.Components.GetComponent<BEPUBoxTrigger>(true);
            (ParentObject as SceneObject).Visibility = ObjectVisibility.RenderedOnly;
        }

        /// <summary>
        /// Called when the component is submitted to a manger.  In this case, it resets the
        /// component's lifespan and adds its trigger to the static list for tracking
        /// </summary>
        public override void OnSubmittedToManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            // Only the object manager submission resets the lifespan and registers the trigger.
            // The list allows duplicates, and Remove drops only one entry per call.
            if (manager is ObjectManager)
            {
                lifespan = 5000 - DeltaTime;

                AbsorbList.Add(trigger);
            }
        }

        /// <summary>
        /// Called when the component is removed from a parent object.  Makes sure to kill
        /// references so the memory can be cleaned up.
        /// </summary>
        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();

            trigger = null;
            Parent = null;
        }

        public ISceneEntity Parent;

        /// <summary>
        /// Called every update a trigger shape needs to go through.  In this case, we assign its position
        /// and see if its life span is over.  If it is, remove it from the manager and list to prepare
        /// for the later wrath of garbage collection.
        /// </summary>
        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            // Parent must be assigned before the first update, otherwise this throws.
            ParentObject.World = offset * Parent.World;

            lifespan -= gametime.ElapsedGameTime.Milliseconds;

            // Strictly below zero: a lifespan set to 0 ends on the next update that has any
            // elapsed time, for example 0 - 16 = -16.
            if (lifespan < 0)
            {
                // Leaves the lookup list first so collisions stop matching it, then leaves the
                // scene.
                AbsorbList.Remove(trigger);
                Application.SunBurn.ObjectManager.Remove((SceneObject)ParentObject);
            }
        }

        /// <summary>
        /// To be called from the car's collision component.  Looks up what the car collided with
        /// in the static Absorb list.  If it is a block's trigger, the block owner's weapon component
        /// absorbs the weapon and the block's life span is ended.  This is how it handles collisions
        /// with the other players' cars
        /// </summary>
        public static bool isAbsorbCollision(BEPUphysics.Collidables.Collidable other, Weapons weapontype)
        {
            // The list is null until the first AbsorbComponent is constructed, and then nothing
            // counts as an absorb.
            if (AbsorbList != null)
            {
                BroadPhaseEntry e = other as BroadPhaseEntry;
                if (e != null)
                {
                    for (int i = 0; i < AbsorbList.Count; i++)
                    {
                        // Matched by reference to the trigger component that owns the collided
                        // entry.
                        if (AbsorbList[i] == e.ParentComponent)
                        {
                            // The owner's AI weapon is tried before the player weapon.
                            WeaponComponent ownerweapon = AbsorbList[i].ParentObject.Components.GetComponent<AbsorbComponent>(true).Parent.Components.GetComponent<AIWeaponComponent>(false);
                            if (ownerweapon == null)
                            {
                                ownerweapon = AbsorbList[i].ParentObject.Components.GetComponent<AbsorbComponent>(true).Parent.Components.GetComponent<PlayerWeaponComponent>(false);
                            }
                            // An owner with neither weapon still counts as an absorb, but the
                            // block keeps its lifespan and no weapon moves.
                            if (ownerweapon == null)
                            {
                                return true;
                            }
                            AbsorbList[i].ParentObject.Components.GetComponent<AbsorbComponent>(true).lifespan = 0;
                            ownerweapon.AbsorbWeapon(weapontype);
                            // Only the first matching block is handled.
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Static reference for all generated triggers. Reason being absorbs come on other clients too.
        /// </summary>
        public static List<BEPUBoxTrigger> AbsorbList;
    }
}

/*
 * Applies car state received from the network: the world transform and the linear and angular
 * velocities, and only for updates newer than the last one applied. Setting NetID registers the
 * component with GamePlayNetworkManager and copies the ID to the parent's GhostWeaponComponent.
 * Because networkmanager is fetched in OnAddedToParentObject, NetID can be set only after the
 * component is added to its parent.
 */
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUPlugin.Components;
using GTAttack.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using HDRExample.LiveSessions.Live;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// This component takes in entity updates and processes them
    /// </summary>
    public class PositionReceiverComponent : BaseComponent<ISceneEntity>
    {
        int netid;

        BEPUBox box;

        GamePlayNetworkManager networkmanager;

        public int NetID
        {
            get { return netid; }
            set
            {
                netid = value;
                networkmanager.Submit(netid, this);
                ParentObject.Components.GetComponent<GhostWeaponComponent>(true).NetID = netid;
            }
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            networkmanager = Application.SunBurn.GetManager<GamePlayNetworkManager>(true);
            box = ParentObject.Components.GetComponent<BEPUBox>(true);


        }

        private int lastupdatetime;

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            // The timestamp is cleared on every submission, so a resubmitted car accepts any
            // update with time above 0.
            lastupdatetime = 0;

        }

        public void UpdateEntity(int time, Matrix world, Vector3 linear, Vector3 angular)
        {
            // Only strictly newer times are applied: arrivals with times 5, 7 and 6 apply 5 and 7
            // and drop 6, and an update at time 0 after submission is dropped.
            if (time > lastupdatetime)
            {
                lastupdatetime = time;
                ParentObject.World = world;
                box.AngularVelocity = angular;
                box.LinearVelocity = linear;
            }
        }



    }
}

/*
 * Sends the parent entity's world matrix and its BEPUBox's linear and angular velocity to the
 * GamePlayNetworkManager on every update. The box and the manager are looked up once, when the
 * component is attached, so the parent must already carry a BEPUBox at that point.
 */
using SynapseGaming.LightingSystem.Components;
using Microsoft.Xna.Framework;
using BEPUPlugin.Components;
using SynapseGaming.LightingSystem.Rendering;
using GTAttack.Sessions;
using HDRExample.LiveSessions.Live;

namespace HDRExample.Vehicle
{
    public class PositionSenderComponent : BaseComponent<ISceneEntity>
    {
        private BEPUBox box;
        private GamePlayNetworkManager networkmanager;

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            this.box = this.ParentObject.Components.GetComponent<BEPUBox>(true);
            this.networkmanager = Application.SunBurn.GetManager<GamePlayNetworkManager>(true);
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            this.networkmanager.UpdatePlayerPosition(this.ParentObject.World, this.box.LinearVelocity, this.box.AngularVelocity);
        }
    }
}

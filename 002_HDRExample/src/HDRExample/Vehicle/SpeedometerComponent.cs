/*
 * Drives an on-screen speedometer needle from the parent vehicle's PlayerControl speed. Attachment
 * fetches the GUI manager and the controller. Submission to an object manager adds the background
 * and needle screens, except in split-screen. Each update rotates the needle image.
 */
using System;
using System.Linq;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Editor;
using GTAttack.Core;
using Microsoft.Xna.Framework;
using HDRExample.Vehicle;

namespace HDRExample.Vehicle
{
    public class SpeedometerComponent : BaseComponent<ISceneEntity>
    {
        private GTAttack.GUI.IGuiManager gui;
        private PlayerControl controller;

        public SpeedometerComponent() : base() {}

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            gui = Application.SunBurn.GetManager<GTAttack.GUI.IGuiManager>(true);
            controller = this.ParentObject.Components.GetComponent<HDRExample.Vehicle.PlayerControl>(true);
            
        }
        public override void OnSubmittedToManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            if (manager is IObjectManager && HDRGame.gameType != Indiefreaks.AceOnSteroids.GameType.SplitScreen)
            {
                gui.AddScreen(HDRGame.background);
                gui.AddScreen(HDRGame.needle);
            }
        }
        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
            // The controller is cleared on detach, so OnUpdate must not run afterwards.
            controller = null;
        }
        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            // The halved speed is clamped at 0, reduced by 4, scaled by 270/186 degrees and capped
            // at 270. For example, 100 mph gives 50, and (50 - 4) * 270 / 186 is about 66.8
            // degrees. A speed of 0 gives about -5.8 degrees, and the cap is reached at 380 mph.
            float mph = Math.Max((this.controller.GetCurrentMPH() * 0.5f), 0);

            //0.5 times mph is the scaling value to covert mph to the correct unit scale

            HDRGame.needleimage.Rotation = MathHelper.ToRadians(Math.Min((mph - 4) * 270f / 186f, 270));
        }
    }
}

/*
 * Shows a 3-2-1-0 race countdown as a GUI screen holding one sprite sheet, cropping a different
 * quadrant of the sheet for each count. The sheet is loaded and the screen built when the
 * component joins its parent. The track manager is fetched on submission to a manager, and
 * OnUpdate then polls race status and countdown every frame. The screenAdded flag tracks whether
 * the screen is registered with the GUI manager, so it is added once and taken down on each exit
 * path.
 */
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;
using GTAttack.GUI;
using GTAttack.Core;
using Microsoft.Xna.Framework;
using GTAttack.Input;
using Microsoft.Xna.Framework.Graphics;

namespace HDRExample.Vehicle
{
    public class CountDownSpriteComponent : BaseComponentAutoSerialization<ISceneEntity>
    {
        //Components
        private IGuiManager gui;
        private TrackManager trackmanager;

        //Image
        private Screen screen;
        private ImageSheet image;
        /// <summary>
        /// True only while the screen is registered with the GUI manager; it guards against adding
        /// the screen twice or removing it when it is absent.
        /// </summary>
        private bool screenAdded;

        public CountDownSpriteComponent()
        {
        }

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();

            this.gui = Application.SunBurn.GetManager<IGuiManager>(true);
            //create and adjust sprite
            image = new ImageSheet("Images/Count");
           
            image.LoadContent(null, Application.ContentManager);
            // The sheet is treated as a 2x2 grid whose cells are half the texture's width and
            // height; this crop starts on the top-left cell, the one shown for count 3.
            image.Rectangle = new Rectangle(0, 0, (this.image.AlternateTexture.Width / 2), (this.image.AlternateTexture.Height / 2));
            image.Scale = new Vector2(0.5f);

            this.screen = new Screen(true, false, null,100,400);

            this.screen.Add(this.image);
            // Offsets the screen from the point (640, 320) by a quarter of the image's Width and
            // Height.
            this.screen.X = 640 - (int)(image.Width * .25f);
            this.screen.Y = 320 - (int)(image.Height * .25f);
            
           

        }

        public override void OnSubmittedToManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            this.trackmanager = Application.SunBurn.GetManager<TrackManager>(true);
           
           
        }

        public override void OnRemovedFromManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            this.trackmanager = null;
            // Updates stop here, so a countdown still on screen is taken off now.
            if (screenAdded)
            {
                this.gui.RemoveScreen(this.screen);
                screenAdded = false;
            }
        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();
            this.trackmanager = null;
          
            this.screen.RemoveAll();
            this.image = null;
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            // Outside GetReady and Racing the screen is taken off, and the countdown is read only
            // during those two states.
            if (trackmanager.GetRaceStatus() == RaceTrackManager_RaceStatus.GetReady || trackmanager.GetRaceStatus() == RaceTrackManager_RaceStatus.Racing)
            {
            switch (trackmanager.GetRaceCountdown())
                {
                // The screen is added only on the first frame at 3, which also resets the crop to
                // the top-left cell in case an earlier countdown left it on another cell.
                case 3:
                    if (!screenAdded)
                    {
                        this.gui.AddScreen(this.screen);
                        screenAdded = true;
                        this.image.Rectangle = new Rectangle(0, 0, (this.image.AlternateTexture.Width / 2), (image.AlternateTexture.Height / 2));
                        this.image.Invalidate();
                    }
                    break;
                case 2:
                    // Top-right cell: for a 512x512 texture this is the rectangle (256, 0, 256,
                    // 256). Counts 1 and 0 take the bottom-left and bottom-right cells.
                    this.image.Rectangle = new Rectangle((this.image.AlternateTexture.Width / 2), 0, (this.image.AlternateTexture.Width / 2), (image.AlternateTexture.Height / 2));
                    this.image.Invalidate();
                    break;
                case 1:
                    this.image.Rectangle = new Rectangle(0, (this.image.AlternateTexture.Height / 2), (this.image.AlternateTexture.Width / 2), (image.AlternateTexture.Height / 2));
                    this.image.Invalidate();
                    break;
                case 0:
                    this.image.Rectangle = new Rectangle((this.image.AlternateTexture.Width / 2), (this.image.AlternateTexture.Height / 2), (this.image.AlternateTexture.Width / 2), (image.AlternateTexture.Height / 2));
                    this.image.Invalidate();
                    break;

                // Any other count, above 3 or below 0, hides the countdown.
                default:
                if (screenAdded)
                    this.gui.RemoveScreen(this.screen);
                    screenAdded = false;
                    break;
                }
            }
            else
            {
                if (screenAdded)
                {
                    this.gui.RemoveScreen(this.screen);
                    screenAdded = false;
                }
            }
          

        }
    }
}

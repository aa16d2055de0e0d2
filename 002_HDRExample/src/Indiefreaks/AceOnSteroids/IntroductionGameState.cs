/*
 * Shows the SunBurn splash screen as the first 1280x720 game state and switches to the main menu
 * once the splash reports it is done. Splash content is loaded through whichever of HDRGame's two
 * content managers Use1 selects. Before the menu loads, that manager is unloaded and Use1 is
 * flipped.
 */
using HDRExample;
using Microsoft.Xna.Framework;
using GTAttack.Core;
using GTAttack.Rendering;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.AceOnSteroids
{
    /// <summary>
    /// Shows the SunBurn logo and then displays the main menu
    /// </summary>
    public class IntroductionGameState : GameState
    {
        private SunBurnSplashScreen _sunburnSplashScreen;

        /// <summary>
        /// 1280x720 constructor
        /// </summary>
        /// <param name="application"></param>
        public IntroductionGameState(GTAttack.Core.Application application)
            : base("Introduction", application, 1280, 720, DetailPreference.Medium, DetailPreference.Medium)
        {
        }

        /// <summary>
        /// Initializes Introduction screen
        /// </summary>
        public override void Initialize()
        {
            
        }

        /// <summary>
        /// Loads our resources
        /// </summary>
        public override void Load()
        {
            // The layer starts hidden and is only made visible in Update, so nothing shows before
            // the state begins updating.
            _sunburnSplashScreen = new SunBurnSplashScreen(this, true) { IsVisible = false };
            _sunburnSplashScreen.LoadContent(null, HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2);
            AddLayer(_sunburnSplashScreen);

            base.Load();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            _sunburnSplashScreen.IsVisible = true;

            // Unloading the manager that held the splash content and then toggling Use1 means any
            // later code reading Use1 picks the manager that was not just unloaded.
            if (SplashScreenGameComponent.DisplayComplete)
            {
                (HDRGame.Use1 ? HDRGame.CManager1 : HDRGame.CManager2).Unload();
                HDRGame.Use1 = !HDRGame.Use1;
                Application.LoadGameState(new MainMenuGameState(Application, false));
            }
        }
    }
}

// Stand-in for SunBurn's splash screen component (SynapseGaming.LightingSystem.Rendering): it shows
// nothing and reports the splash as done about three seconds of game time after its first Update.
using System;
using Microsoft.Xna.Framework;

namespace SynapseGaming.LightingSystem.Rendering
{
    public class SplashScreenGameComponent : DrawableGameComponent
    {
        private static readonly TimeSpan DisplayTime = TimeSpan.FromSeconds(3);

        private TimeSpan _elapsed;

        public SplashScreenGameComponent(Game game)
            : base(game)
        {
            DisplayComplete = false;
        }

        /// <summary>
        /// True once the splash display time is over.
        /// </summary>
        public static bool DisplayComplete { get; private set; }

        public override void Update(GameTime gameTime)
        {
            _elapsed += gameTime.ElapsedGameTime;
            if (_elapsed >= DisplayTime)
                DisplayComplete = true;
            base.Update(gameTime);
        }
    }
}

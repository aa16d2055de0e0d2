/*
 * Loading-screen layer: its constructor builds a GUI screen with a LOADING label, a spinning icon
 * and a progress bar, and registers that screen with the GUI manager at once. Each BeginDraw
 * clears to black, advances the icon's rotation and resizes the bar from the game state's
 * LoadingPercentage. The screen stays registered until RemoveUI is called.
 */
using Indiefreaks.AceOnSteroids.Layers;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Input;
using GTAttack.Rendering;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Indiefreaks.AceOnSteroids.Layers
{
    
    public class PleaseWaitLayer : Layer
    {
        private readonly Label _loadingLabel;
        private readonly Image _loadingImage;
        private readonly Image _progressBarImage;
        private readonly Screen _pleaseWaitScreen;

        public PleaseWaitLayer(GameState gameState)
            : base(gameState)
        {
            _pleaseWaitScreen = new Screen(true, false, null);

            // "Loading..." label at bottom right
            _loadingLabel = new Label("Fonts/GuiFont", "LOADING...")
            {
                X = gameState.Application.GraphicsDevice.Viewport.Width - 200,
                Y = gameState.Application.GraphicsDevice.Viewport.Height - 107
            };

            // Animates while screen is visible
            _loadingImage = new Image("Images/Loading")
            {
                X =  _loadingLabel.X - 25,
                Y = gameState.Application.GraphicsDevice.Viewport.Height - 95,
                Scale = new Vector2(0.25f),
                Origin = new Vector2(16, 16)
            };
            _loadingImage.Invalidate();

            // Represents loading progress of assets, 1x1 pixel stretched to desired width
            _progressBarImage = new Image("Images/1pixel")
            {
                X =25,
                Y = gameState.Application.GraphicsDevice.Viewport.Height - 100,
                Scale = new Vector2(1, 10)
            };

            _pleaseWaitScreen.Add(_loadingLabel);
            _pleaseWaitScreen.Add(_loadingImage);
            _pleaseWaitScreen.Add(_progressBarImage);

            // The screen is registered in the constructor, and only RemoveUI in this class takes
            // it off again.
            GameState.SunBurn.GetManager<IGuiManager>(true).AddScreen(_pleaseWaitScreen);
        }

        public override void BeginDraw(GameTime gameTime)
        {
            base.BeginDraw(gameTime);

            // Background is black!
            GameState.Application.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil | ClearOptions.DepthBuffer, Color.Black, 0, 0);

            // Update animated icon
            _loadingImage.Rotation += (float)gameTime.ElapsedGameTime.TotalSeconds * 10;
            // Wrapping at 2π keeps the angle in [0, 2π) so it never grows without bound; the icon
            // turns at 10 radians per second.
            _loadingImage.Rotation = _loadingImage.Rotation % MathHelper.TwoPi;

            // Progress bar fills up with loading progress
            _progressBarImage.Scale = new Vector2((Application.GameState.LoadingPercentage / 100f) * (_loadingImage.X - 50), 10);
            // The bar is a 1x1 pixel scaled to LoadingPercentage/100 of (icon X − 50) wide and 10
            // high. On a 1280-wide viewport the label sits at 1080 and the icon at 1055, so 50%
            // gives 502.5 pixels, and a full bar starting at X 25 ends at 1030.
            _progressBarImage.Invalidate();
        }

        public void RemoveUI()
        {
            GameState.SunBurn.GetManager<IGuiManager>(true).RemoveScreen(_pleaseWaitScreen);
        }
    }
}

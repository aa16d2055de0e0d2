using GTAttack.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GTAttack.Rendering
{
    /// <summary>
    /// Shows the engine's splash screen for as long as the SplashScreenGameComponent displays it.
    /// The engine's logo art is not available, so the splash is its name on a black screen.
    /// </summary>
    public class SunBurnSplashScreen : Layer
    {
        private const string SplashText = "POWERED BY SUNBURN";

        private readonly bool _clearScreen;
        private SpriteBatch _spriteBatch;
        private SpriteFont _font;

        /// <param name="gameState">The state showing the splash.</param>
        /// <param name="clearScreen">True to draw the splash on a cleared black screen.</param>
        public SunBurnSplashScreen(GameState gameState, bool clearScreen)
            : base(gameState)
        {
            _clearScreen = clearScreen;
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            _spriteBatch = new SpriteBatch(Application.Graphics.GraphicsDevice);
            _font = manager.Load<SpriteFont>("Fonts/GuiFont");
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice device = Application.Graphics.GraphicsDevice;
            if (_clearScreen)
            {
                device.Clear(Color.Black);
            }

            // Centred on the screen.
            Vector2 size = _font.MeasureString(SplashText);
            Vector2 position = new Vector2(device.Viewport.Width - size.X, device.Viewport.Height - size.Y) / 2;

            _spriteBatch.Begin();
            _spriteBatch.DrawString(_font, SplashText, position, Color.White);
            _spriteBatch.End();
        }
    }
}

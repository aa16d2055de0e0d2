/*
 * Holds drawing resources shared by debug tools. It registers itself as a game service under its
 * own type, starts disabled and hidden, and in LoadContent creates a SpriteBatch, loads the font
 * named in the constructor and builds a white texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PerformanceUtility.GameDebugTools
{
    public class DebugManager : DrawableGameComponent
    {
        public SpriteBatch SpriteBatch { get; private set; }

        public Texture2D WhiteTexture { get; private set; }

        public SpriteFont DebugFont { get; private set; }

        private string debugFont;

        public DebugManager(Game game, string debugFont)
            : base(game)
        {
            Game.Services.AddService(typeof(DebugManager), this);
            this.debugFont = debugFont;
            Enabled = false;
            Visible = false;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            DebugFont = Game.Content.Load<SpriteFont>(debugFont);
            // A single white pixel that can be stretched and tinted to draw solid rectangles.
            WhiteTexture = new Texture2D(GraphicsDevice, 1, 1);
            Color[] color = new Color[] { Color.White };
            WhiteTexture.SetData(color);

            base.LoadContent();
        }
    }
}

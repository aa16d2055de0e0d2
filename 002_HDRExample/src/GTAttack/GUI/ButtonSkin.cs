using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GTAttack.GUI
{
    /// <summary>
    /// How a button looks in one state: an optional background texture and the text's font,
    /// colour and offset.
    /// </summary>
    public class ButtonSkin
    {
        private readonly string _backgroundTexturePath;
        private readonly string _fontPath;

        /// <summary>
        /// A null backgroundTexturePath gives a skin with text only.
        /// </summary>
        public ButtonSkin(string backgroundTexturePath, string fontPath)
        {
            _backgroundTexturePath = backgroundTexturePath;
            _fontPath = fontPath;
        }

        public Color TextColor { get; set; } = Color.White;

        /// <summary>
        /// 0 hides the background, 1 shows it fully.
        /// </summary>
        public float BackgroundTextureAlpha { get; set; } = 1f;

        public Texture2D BackgroundTexture { get; private set; }

        public SpriteFont Font { get; private set; }

        /// <summary>
        /// Used as the text's origin: the text is drawn at minus this offset from the button's
        /// corner, so a negative offset moves it right and down.
        /// </summary>
        public Vector2 TextOffset { get; set; }

        internal void LoadContent(ContentManager manager)
        {
            if (_backgroundTexturePath != null)
            {
                BackgroundTexture = manager.Load<Texture2D>(_backgroundTexturePath);
            }
            Font = manager.Load<SpriteFont>(_fontPath);
        }
    }
}

using GTAttack.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GTAttack.GUI
{
    /// <summary>
    /// A line of text in one font and colour. Width and Height are the measured text.
    /// </summary>
    public class Label : Control
    {
        private readonly string _fontPath;
        private string _text;

        public Label(string fontPath, string text)
        {
            _fontPath = fontPath;
            _text = text;
            TextColor = Color.White;
        }

        public SpriteFont Font { get; private set; }

        public Color TextColor { get; set; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Loads the font and measures the text, so Width is known straight away.
        /// </summary>
        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            Font = manager.Load<SpriteFont>(_fontPath);
            Refresh(Application.Graphics.GraphicsDevice);
        }

        public override void Refresh(GraphicsDevice device)
        {
            Vector2 size = Font.MeasureString(_text);
            Width = (int)size.X;
            Height = (int)size.Y;
        }

        public override void Render(SpriteBatch spriteRenderer)
        {
            spriteRenderer.DrawString(Font, _text, Vector2.Zero, TextColor);
        }
    }
}

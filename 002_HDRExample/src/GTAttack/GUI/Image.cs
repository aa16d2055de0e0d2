/*
 * Displays a texture as a GUI control whose size is the texture's pixel size multiplied by Scale.
 * The texture is either handed to the constructor or loaded from the path in LoadContent.
 * LoadContent then calls Refresh to set Width and Height. Render draws the texture stretched over
 * that size and tinted by Color.
 */
using GTAttack.Core;
using GTAttack.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GTAttack.GUI
{

    public class Image : Control
    {
        /// <summary>
        /// Stays null until LoadContent when the control was built from a path, and Refresh and
        /// Render both read it.
        /// </summary>
        private Texture2D _texture;

        private readonly string _texturePath;

        public Color Color { get; set; }

        public Image(string texturePath)
        {

            _texturePath = texturePath;
            Color = Color.White;
        }
        public Image(Microsoft.Xna.Framework.Graphics.Texture2D tex)
        {

            _texture = tex;
            Color = Color.White;
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            // A texture passed to the constructor is kept as is, and only path-built images go
            // through the content manager.
            if (_texture == null)
            {
                _texture = manager.Load<Texture2D>(_texturePath);
            }


            // Refresh reads the texture's size, so it has to run after the texture has been
            // assigned or loaded.
            Refresh(Application.Graphics.GraphicsDevice);
        }
        public override void UnloadContent(IContentCatalogue catalogue)
        {
        }
        public override Control Clone()
        {

            var newImage = new Image(_texturePath);
            // The clone shares this texture object, so it can render without its own LoadContent
            // call.
            newImage._texture = _texture;
            newImage.Color = Color;
            newImage.Scale = Scale;
            return newImage;

        }

        public override void Render(SpriteBatch spriteRenderer)
        {
            base.Render(spriteRenderer);

            spriteRenderer.Draw(_texture, new Rectangle(0, 0, Width, Height), Color);
        }


        public override void Refresh(GraphicsDevice device)
        {

            Width = _texture.Width;
            Height = _texture.Height;

            // The cast truncates, so a 256x128 texture with Scale (0.5, 2.0) becomes 128x256, and
            // with Scale 0.3 a width of 10 becomes 3.
            Width = (int)(Width * Scale.X);
            Height = (int)(Height * Scale.Y);

        }

    }
}

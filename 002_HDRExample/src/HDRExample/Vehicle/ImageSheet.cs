/*
 * Image that draws the part of a texture selected by Rectangle, stretched to Width by Height at
 * the origin and tinted with Color. LoadContent loads the same path again into AlternateTexture,
 * which Render draws instead of the base texture.
 */
using GTAttack.GUI;
using GTAttack.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace HDRExample.Vehicle
{
    public class ImageSheet : Image
    {
        public Rectangle Rectangle
        {
            get;
            set;
        }
        public Texture2D AlternateTexture
        {
            get;
            set;
        }

        private string path = "";
        

        public ImageSheet(string texturePath) : base(texturePath)
        {
            path = texturePath;
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            AlternateTexture = manager.Load<Texture2D>(path);
            base.LoadContent(catalogue, manager);
        }

        public override void Render(SpriteBatch spriteRenderer)
        {
            spriteRenderer.Draw(AlternateTexture, new Rectangle(0, 0, Width, Height), Rectangle, Color);
        }
    

    }
}

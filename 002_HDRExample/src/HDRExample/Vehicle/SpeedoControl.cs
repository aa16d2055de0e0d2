using GTAttack.Core;
using GTAttack.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace HDRExample.Vehicle
{
    class SpeedoControl : Image
    {
        public Texture2D AlternateTexture { get; set; }

        string path = "";
        public SpeedoControl(string texturepath)
            : base(texturepath)
        {
            path = texturepath;


        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {

            // AlternateTexture is loaded from the same path as the base texture.
            AlternateTexture = manager.Load<Texture2D>(path);
            base.LoadContent(catalogue, manager);

        }
        public override void Refresh(GraphicsDevice device)
        {

            base.Refresh(device);

            // We want to ensure that if we rotate the image, we don't lose the corners off the image. We can do this by forcing it to be the width of the diagonals.

            Vector2 vec = new Vector2(Width / 2, Height / 2);
            // The side becomes the full diagonal, rounded up. A 100x50 image gives ceil(2 *
            // sqrt(50² + 25²)) = ceil(111.8) = 112. Width / 2 is integer division.
            int size = (int)System.Math.Ceiling(vec.Length() * 2);

            Width = Height = size;
        }



    }
}

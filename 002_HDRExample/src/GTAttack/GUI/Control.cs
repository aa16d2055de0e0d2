using GTAttack.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GTAttack.GUI
{
    /// <summary>
    /// Base of every GUI element. A control draws itself in its own space, from (0, 0); X and Y
    /// place it inside its parent screen, Origin is the point placed there and Rotation turns it
    /// around that point.
    /// </summary>
    public abstract class Control
    {
        private bool _invalidated;

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Read by Refresh in the controls that size themselves (Image); it does not scale the
        /// drawing itself.
        /// </summary>
        public Vector2 Scale { get; set; } = Vector2.One;

        public Vector2 Origin { get; set; }

        public float Rotation { get; set; }

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// The screen this control was added to.
        /// </summary>
        public Control Parent { get; internal set; }

        /// <summary>
        /// Asks for Refresh to run before the control is next drawn.
        /// </summary>
        public void Invalidate()
        {
            _invalidated = true;
        }

        public virtual void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
        }

        public virtual void UnloadContent(IContentCatalogue catalogue)
        {
        }

        public virtual Control Clone()
        {
            return (Control)MemberwiseClone();
        }

        /// <summary>
        /// Draws the control at (0, 0) of its own space; the sprite batch is already placed.
        /// </summary>
        public virtual void Render(SpriteBatch spriteRenderer)
        {
        }

        /// <summary>
        /// Recomputes what depends on the control's settings, such as its size.
        /// </summary>
        public virtual void Refresh(GraphicsDevice device)
        {
        }

        /// <summary>
        /// Control space to parent space: Origin moves to (0, 0), Rotation turns, then X and Y
        /// place it.
        /// </summary>
        internal Matrix Transform
        {
            get
            {
                return Matrix.CreateTranslation(-Origin.X, -Origin.Y, 0f) *
                       Matrix.CreateRotationZ(Rotation) *
                       Matrix.CreateTranslation(X, Y, 0f);
            }
        }

        /// <summary>
        /// Draws the control with its own sprite batch pass; the effect places it and applies the
        /// screen's alpha.
        /// </summary>
        internal virtual void Draw(SpriteBatch spriteBatch, BasicEffect effect, Matrix parentTransform, float alpha)
        {
            if (!IsVisible)
            {
                return;
            }

            if (_invalidated)
            {
                _invalidated = false;
                Refresh(effect.GraphicsDevice);
            }

            effect.World = Transform * parentTransform;
            effect.Alpha = alpha;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp,
                              DepthStencilState.None, RasterizerState.CullNone, effect);
            Render(spriteBatch);
            spriteBatch.End();
        }
    }
}

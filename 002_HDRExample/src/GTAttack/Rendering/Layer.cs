using GTAttack.Core;
using Microsoft.Xna.Framework;

namespace GTAttack.Rendering
{
    /// <summary>
    /// A part of a game state's screen, added with GameState.AddLayer. Every frame the Application
    /// updates the active state's layers after the state itself, and draws the visible ones after
    /// the state has drawn, in the order they were added. A layer loads its own content: its owner
    /// calls its LoadContent before adding it.
    /// </summary>
    public abstract class Layer
    {
        protected Layer(GameState gameState)
        {
            GameState = gameState;
            IsVisible = true;
        }

        /// <summary>
        /// The game state this layer belongs to.
        /// </summary>
        public GameState GameState { get; private set; }

        /// <summary>
        /// Hidden layers are still updated but not drawn.
        /// </summary>
        public bool IsVisible { get; set; }

        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Called before Draw, to prepare the device.
        /// </summary>
        public virtual void BeginDraw(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }
}

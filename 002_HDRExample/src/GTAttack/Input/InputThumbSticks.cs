using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using GTAttack.Input;

namespace GTAttack.Input
{
    /// <summary>
    /// The input code fills the internal vectors, and everything else reads them through the
    /// properties.
    /// </summary>
    public struct InputThumbSticks
    {
        internal Vector2 LeftStickVector;
        internal Vector2 RightStickVector;

        /// <summary>
        /// Stores the state of the left stick
        /// </summary>
        public Vector2 LeftStick
        {
            get { return LeftStickVector; }
        }

        /// <summary>
        /// Stores the state of the right stick
        /// </summary>
        public Vector2 RightStick
        {
            get { return RightStickVector; }
        }
    }
}

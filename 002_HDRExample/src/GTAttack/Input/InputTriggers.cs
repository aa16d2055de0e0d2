using Microsoft.Xna.Framework.Input;

namespace GTAttack.Input
{
    /// <summary>
    /// A structure defining the state of the triggers on a remote player.
    /// </summary>
    public struct InputTriggers
    {
        /// <summary>
        /// Represents the level to which the left trigger is pressed.
        /// </summary>
        /// <remarks>
        /// 0.0f is the default, nonpressed value. This value will range between 0.0f and 1.0f.
        /// </remarks>
        internal float LeftTriggerFloat;
        /// <summary>
        /// Represents the level to which the right trigger is pressed.
        /// </summary>
        /// <remarks>
        /// 0.0f is the default, nonpressed value. This value will range between 0.0f and 1.0f.
        /// </remarks>
        internal float RightTriggerFloat;

        /// <summary>
        /// Represents the level to which the left trigger is pressed.
        /// </summary>
        /// <remarks>
        /// 0.0f is the default, nonpressed value. This value will range between 0.0f and 1.0f.
        /// </remarks>
        public float LeftTrigger
        {
            get { return this.LeftTriggerFloat; }
        }
        /// <summary>
        /// Represents the level to which the right trigger is pressed.
        /// </summary>
        /// <remarks>
        /// 0.0f is the default, nonpressed value. This value will range between 0.0f and 1.0f.
        /// </remarks>
        public float RightTrigger
        {
            get { return this.RightTriggerFloat; }
        }
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GTAttack.Input
{
    /// <summary>
    /// The input of the game pad on one PlayerIndex, read once per frame.
    /// </summary>
    public class PlayerInput
    {
        private InputThumbSticks _thumbSticks;
        private InputTriggers _triggers;

        internal PlayerInput(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Buttons = new InputButtons();
        }

        /// <summary>
        /// The game pad this input is read from.
        /// </summary>
        public PlayerIndex PlayerIndex { get; private set; }

        public InputButtons Buttons { get; private set; }

        public InputThumbSticks ThumbSticks
        {
            get { return _thumbSticks; }
        }

        public InputTriggers Triggers
        {
            get { return _triggers; }
        }

        /// <summary>
        /// Reads the game pad; the right stick is not read, as nothing reads it. A disconnected
        /// pad reads as nothing pressed.
        /// </summary>
        internal void Update()
        {
            GamePadState state = GamePad.GetState(PlayerIndex);

            Buttons.Update(state);
            _thumbSticks.LeftStickVector = state.ThumbSticks.Left;
            _triggers.LeftTriggerFloat = state.Triggers.Left;
            _triggers.RightTriggerFloat = state.Triggers.Right;
        }
    }
}

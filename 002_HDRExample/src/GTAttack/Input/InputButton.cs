namespace GTAttack.Input
{
    /// <summary>
    /// The state of one game pad button in the current frame, compared with the frame before.
    /// </summary>
    public class InputButton
    {
        /// <summary>
        /// True while the button is held down.
        /// </summary>
        public bool IsDown { get; private set; }

        /// <summary>
        /// True in the frame the button went down.
        /// </summary>
        public bool IsPressed { get; private set; }

        /// <summary>
        /// True in the frame the button came back up.
        /// </summary>
        public bool IsReleased { get; private set; }

        /// <summary>
        /// Takes this frame's reading of the button.
        /// </summary>
        internal void Update(bool isDown)
        {
            IsPressed = isDown && !IsDown;
            IsReleased = !isDown && IsDown;
            IsDown = isDown;
        }
    }
}

/*
 * Holds one InputButton per game pad button and, once a frame, feeds each the pad state's down
 * flag, so every button's press and release edges are measured against the frame before.
 */
using Microsoft.Xna.Framework.Input;

namespace GTAttack.Input
{
    /// <summary>
    /// The buttons of one game pad.
    /// </summary>
    public class InputButtons
    {
        /// <summary>
        /// The same instances live for the whole pad, since each keeps last frame's IsDown;
        /// GuiManager reads A, B and the D-pad IsPressed.
        /// </summary>
        public readonly InputButton A = new InputButton();
        public readonly InputButton B = new InputButton();
        public readonly InputButton X = new InputButton();
        public readonly InputButton Y = new InputButton();
        public readonly InputButton Start = new InputButton();
        public readonly InputButton Back = new InputButton();
        public readonly InputButton DpadLeft = new InputButton();
        public readonly InputButton DpadRight = new InputButton();
        public readonly InputButton DpadUp = new InputButton();
        public readonly InputButton DpadDown = new InputButton();

        /// <summary>
        /// Takes this frame's reading of every button from the pad state.
        /// </summary>
        internal void Update(GamePadState state)
        {
            // Call once per frame: a second call with the button still down finds IsDown already
            // true, so IsPressed turns false.
            A.Update(state.IsButtonDown(Buttons.A));
            B.Update(state.IsButtonDown(Buttons.B));
            X.Update(state.IsButtonDown(Buttons.X));
            Y.Update(state.IsButtonDown(Buttons.Y));
            Start.Update(state.IsButtonDown(Buttons.Start));
            Back.Update(state.IsButtonDown(Buttons.Back));
            DpadLeft.Update(state.IsButtonDown(Buttons.DPadLeft));
            DpadRight.Update(state.IsButtonDown(Buttons.DPadRight));
            DpadUp.Update(state.IsButtonDown(Buttons.DPadUp));
            DpadDown.Update(state.IsButtonDown(Buttons.DPadDown));
        }
    }
}

using Microsoft.Xna.Framework;

namespace GTAttack.Input
{
    /// <summary>
    /// Reads the four game pads once per frame, at the start of Application.Update.
    /// </summary>
    public class InputManager
    {
        /// <summary>
        /// One entry per game pad, indexed by (int)PlayerIndex.
        /// </summary>
        public readonly PlayerInput[] PlayerInputs;

        public InputManager()
        {
            PlayerInputs = new PlayerInput[4];
            for (int i = 0; i < PlayerInputs.Length; i++)
            {
                PlayerInputs[i] = new PlayerInput((PlayerIndex)i);
            }
        }

        /// <summary>
        /// Reads every game pad.
        /// </summary>
        internal void Update()
        {
            foreach (PlayerInput playerInput in PlayerInputs)
            {
                playerInput.Update();
            }
        }
    }
}

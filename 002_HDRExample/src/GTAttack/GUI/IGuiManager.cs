namespace GTAttack.GUI
{
    /// <summary>
    /// The GUI manager as the game reaches it through SunBurn.GetManager&lt;IGuiManager&gt;().
    /// </summary>
    public interface IGuiManager
    {
        /// <summary>
        /// Adds a screen on top of the others; a screen already held stays where it is.
        /// </summary>
        void AddScreen(Screen screen);

        void RemoveScreen(Screen screen);

        /// <summary>
        /// Removes every screen.
        /// </summary>
        void Clear();
    }
}

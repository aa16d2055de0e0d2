namespace GTAttack.Camera
{
    /// <summary>
    /// Holds the cameras the game is seen through.
    /// </summary>
    public interface ICameraManager
    {
        /// <summary>
        /// The camera the screen (or, in split screen, its top half) is seen through.
        /// </summary>
        Camera3D ActiveCamera { get; }

        /// <summary>
        /// Makes the camera the active one, as the only camera.
        /// </summary>
        void Submit(Camera3D camera);

        /// <summary>
        /// Adds a camera for the bottom half of a split screen.
        /// </summary>
        void SubmitSecondCamera(Camera3D camera);
    }
}

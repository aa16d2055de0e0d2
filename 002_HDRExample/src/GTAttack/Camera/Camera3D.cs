using GTAttack.Core;
using GTAttack.Input;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace GTAttack.Camera
{
    /// <summary>
    /// A perspective camera. Update, run every frame by the camera manager the camera is submitted
    /// to, lets the camera read input, takes its view matrix and copies view and projection into
    /// its SceneState, which the engine renders with.
    /// </summary>
    public abstract class Camera3D
    {
        private readonly SceneState _sceneState = new SceneState();

        protected Camera3D(float aspectRatio, float fieldOfView, float nearPlaneDistance, float farPlaneDistance)
        {
            ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance);
            ViewMatrix = Matrix.Identity;
            _sceneState.View = ViewMatrix;
            _sceneState.Projection = ProjectionMatrix;
        }

        public Vector3 Position { get; set; }

        /// <summary>
        /// The point the camera looks at.
        /// </summary>
        public Vector3 TargetPosition { get; set; }

        /// <summary>
        /// The view matrix taken at the last Update.
        /// </summary>
        public Matrix ViewMatrix { get; private set; }

        public Matrix ProjectionMatrix { get; private set; }

        /// <summary>
        /// The lighting environment of the scene this camera shows.
        /// </summary>
        public SceneEnvironment SceneEnvironment { get; set; }

        /// <summary>
        /// View and projection as the engine reads them.
        /// </summary>
        public ISceneState SceneState
        {
            get { return _sceneState; }
        }

        public void Update(GameTime gameTime)
        {
            UpdateInput(Application.Input);
            ViewMatrix = UpdateViewMatrix(gameTime);
            _sceneState.View = ViewMatrix;
            _sceneState.Projection = ProjectionMatrix;
        }

        /// <summary>
        /// Lets the camera move from player input.
        /// </summary>
        protected abstract void UpdateInput(InputManager input);

        /// <summary>
        /// Gives the view matrix for the camera's current position.
        /// </summary>
        protected abstract Matrix UpdateViewMatrix(GameTime gameTime);
    }
}

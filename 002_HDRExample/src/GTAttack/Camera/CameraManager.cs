using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace GTAttack.Camera
{
    /// <summary>
    /// The engine manager that holds the active camera and, in split screen, a second camera, and
    /// updates them every frame. The Application draws the screen through them.
    /// </summary>
    public class CameraManager : ICameraManager, IUpdatableManager
    {
        public CameraManager(IManagerServiceProvider sceneInterface)
        {
            OwnerSceneInterface = sceneInterface;
            GraphicsDeviceManager = SunBurnCoreSystem.Instance.GraphicsDeviceManager;
        }

        public Camera3D ActiveCamera { get; private set; }

        /// <summary>
        /// The camera of the bottom half of a split screen; null when the screen is not split.
        /// </summary>
        public Camera3D SecondCamera { get; private set; }

        public Type ManagerType
        {
            get { return typeof(ICameraManager); }
        }

        public int ManagerProcessOrder { get; set; }

        public IGraphicsDeviceService GraphicsDeviceManager { get; private set; }

        public IManagerServiceProvider OwnerSceneInterface { get; private set; }

        public void Submit(Camera3D camera)
        {
            ActiveCamera = camera;
            SecondCamera = null;
        }

        public void SubmitSecondCamera(Camera3D camera)
        {
            SecondCamera = camera;
        }

        public void Update(GameTime gameTime)
        {
            if (ActiveCamera != null)
            {
                ActiveCamera.Update(gameTime);
            }
            if (SecondCamera != null)
            {
                SecondCamera.Update(gameTime);
            }
        }

        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        /// <summary>
        /// Drops both cameras.
        /// </summary>
        public void Clear()
        {
            ActiveCamera = null;
            SecondCamera = null;
        }

        public void Unload()
        {
            Clear();
        }
    }
}

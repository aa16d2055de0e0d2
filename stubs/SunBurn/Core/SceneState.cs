// Stand-in for SunBurn's scene state (SynapseGaming.LightingSystem.Core): the view and projection a
// frame is rendered with.
using Microsoft.Xna.Framework;

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// View and projection of the frame being rendered.
    /// </summary>
    public interface ISceneState
    {
        Matrix View { get; }

        Matrix Projection { get; }
    }

    /// <summary>
    /// Settable scene state, kept by a camera.
    /// </summary>
    public class SceneState : ISceneState
    {
        public Matrix View { get; set; } = Matrix.Identity;

        public Matrix Projection { get; set; } = Matrix.Identity;
    }
}

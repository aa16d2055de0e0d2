/*
 * Camera whose view matrix is rebuilt from Position, TargetPosition and Up on every update.
 * UpdateInput does nothing, so it moves only when other code sets those values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GTAttack.Input;
using GTAttack.Core;

namespace GTAttack.Camera
{
    /// <summary>
    /// A 3D camera that looks from its position at a target position.
    /// </summary>
    public class TargetCamera3D : Camera3D
    {
        public Vector3 Up = Vector3.Up;

        public TargetCamera3D(float aspectRatio, float fieldOfView, float nearPlaneDistance, float farPlaneDistance)
            : base(aspectRatio, fieldOfView, nearPlaneDistance, farPlaneDistance)
        {
            TargetPosition = Vector3.Forward;
        }

        protected override void UpdateInput(InputManager input)
        {
        }
        protected override Matrix UpdateViewMatrix(GameTime gameTime)
        {
            // Up must not be parallel to the line from Position to TargetPosition, or the look-at
            // matrix degenerates.
            return Matrix.CreateLookAt(Position, TargetPosition, Up);
        }
    }
}

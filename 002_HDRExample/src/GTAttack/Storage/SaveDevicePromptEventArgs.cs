using System.Diagnostics.CodeAnalysis;
using GTAttack.Sessions;

namespace GTAttack.Storage
{
    /// <summary>
    /// Provides data for the SaveDevicePromptRequired event.
    /// </summary>
    public sealed class SaveDevicePromptEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets a value that returns whether the player selector should be shown.
        /// </summary>
        public bool ShowDeviceSelector { get; internal set; }

        /// <summary>
        /// Creates a new SaveDevicePromptEventArgs.
        /// </summary>
        public SaveDevicePromptEventArgs()
        {
            
        }
    }
}

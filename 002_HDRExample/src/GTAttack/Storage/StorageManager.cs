using Microsoft.Xna.Framework.Storage;

namespace GTAttack.Storage
{
    /// <summary>
    /// The game's storage: one save device shared by all players.
    /// </summary>
    public class StorageManager
    {
        public StorageManager()
        {
            SharedDevice = new SaveDevice();
        }

        public SaveDevice SharedDevice { get; private set; }

        /// <summary>
        /// Asks for the storage device to save on; with the one device there is, the choice is
        /// made during the call and SharedDevice raises DeviceSelected before it returns.
        /// </summary>
        public void PrepareSharedDevice()
        {
            SharedDevice.Select(StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(null, null)));
        }
    }
}

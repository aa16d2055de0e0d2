using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace GTAttack.Storage
{
    /// <summary>
    /// A storage device chosen to save on, with whole-file reads and writes in named containers.
    /// </summary>
    public class SaveDevice
    {
        private StorageDevice _device;

        /// <summary>
        /// Raised when a device has been chosen.
        /// </summary>
        public event EventHandler DeviceSelected;

        /// <summary>
        /// True once a device is chosen and while it is connected.
        /// </summary>
        public bool IsReady
        {
            get { return _device != null && _device.IsConnected; }
        }

        internal void Select(StorageDevice device)
        {
            _device = device;
            DeviceSelected?.Invoke(this, EventArgs.Empty);
        }

        public bool FileExists(string containerName, string fileName)
        {
            using (StorageContainer container = OpenContainer(containerName))
            {
                return container.FileExists(fileName);
            }
        }

        /// <summary>
        /// Writes the file anew with what saveAction writes to the stream.
        /// </summary>
        public void Save(string containerName, string fileName, Action<Stream> saveAction)
        {
            using (StorageContainer container = OpenContainer(containerName))
            using (Stream stream = container.CreateFile(fileName))
            {
                saveAction(stream);
            }
        }

        /// <summary>
        /// Hands the file's stream to loadAction; the file must exist.
        /// </summary>
        public void Load(string containerName, string fileName, Action<Stream> loadAction)
        {
            using (StorageContainer container = OpenContainer(containerName))
            using (Stream stream = container.OpenFile(fileName, FileMode.Open))
            {
                loadAction(stream);
            }
        }

        private StorageContainer OpenContainer(string containerName)
        {
            return _device.EndOpenContainer(_device.BeginOpenContainer(containerName, null, null));
        }
    }
}

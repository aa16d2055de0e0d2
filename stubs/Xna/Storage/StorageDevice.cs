// Stand-in for XNA's StorageDevice (Microsoft.Xna.Framework.Storage): the one storage device is a
// folder on this machine (under the user's local application data, "HDRExample"); choosing it
// shows nothing and completes at once.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private StorageDevice()
        {
        }

        /// <summary>
        /// The device is always there.
        /// </summary>
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Chooses the storage device; completes at once and runs the callback.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return StorageAsyncResult.Complete(new StorageDevice(), callback, state);
        }

        /// <summary>
        /// The device BeginShowSelector chose.
        /// </summary>
        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((StorageAsyncResult)result).Result;
        }

        /// <summary>
        /// Opens the container of that name (a folder, created if missing); completes at once and
        /// runs the callback.
        /// </summary>
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "HDRExample", displayName);
            Directory.CreateDirectory(root);
            return StorageAsyncResult.Complete(new StorageContainer(root), callback, state);
        }

        /// <summary>
        /// The container BeginOpenContainer opened.
        /// </summary>
        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((StorageAsyncResult)result).Result;
        }
    }
}

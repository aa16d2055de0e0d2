// Stand-in for XNA's StorageContainer (Microsoft.Xna.Framework.Storage): the files of one
// container, kept in a folder on disk.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer : IDisposable
    {
        private readonly string _root;

        public string DisplayName { get; private set; }
        public StorageDevice StorageDevice { get; private set; }
        public bool IsDisposed { get; private set; }

        internal StorageContainer(StorageDevice device, string displayName, string root)
        {
            StorageDevice = device;
            DisplayName = displayName;
            _root = root;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(_root, file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(_root, file), fileMode);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(_root, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(_root, file));
        }

        /// <summary>
        /// The names of the container's files.
        /// </summary>
        public string[] GetFileNames()
        {
            return GetFileNames("*");
        }

        /// <summary>
        /// The names of the container's files that match the pattern (e.g. "*.sav").
        /// </summary>
        public string[] GetFileNames(string searchPattern)
        {
            string[] files = Directory.GetFiles(_root, searchPattern);
            for (int i = 0; i < files.Length; i++)
            {
                files[i] = Path.GetFileName(files[i]);
            }
            return files;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}

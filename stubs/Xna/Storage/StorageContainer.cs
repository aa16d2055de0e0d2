// Stand-in for XNA's StorageContainer (Microsoft.Xna.Framework.Storage): the files of one
// container, kept in a folder on disk.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer : IDisposable
    {
        private readonly string _root;

        internal StorageContainer(string root)
        {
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

        public void Dispose()
        {
        }
    }
}

// Stand-in for SunBurn's content repository reader (SynapseGaming.LightingSystem.Core): a MonoGame
// ContentTypeReader so that Content.Load<ContentRepository>("Content") works.
//
// Reader name to write in the .xnb:
//   SynapseGaming.LightingSystem.Core.ContentRepositoryReader, Stubs
// .xnb layout it expects (uncompressed, little-endian; the repository has no payload):
//   "XNB"            3 bytes
//   'w' or 'd'       1 byte, target platform (Windows / DesktopGL)
//   5                1 byte, format version
//   0                1 byte, flags (no compression, Reach profile)
//   file size        int32, the size of the whole file in bytes (here 82)
//   1                7-bit encoded int, number of type readers
//   reader name      7-bit length-prefixed UTF-8 string, the name above (64 bytes, prefix 0x40)
//   0                int32, reader version
//   0                7-bit encoded int, number of shared resources
//   1                7-bit encoded int, reader index + 1 of the root object; nothing follows
using Microsoft.Xna.Framework.Content;

namespace SynapseGaming.LightingSystem.Core
{
    public class ContentRepositoryReader : ContentTypeReader<ContentRepository>
    {
        protected override ContentRepository Read(ContentReader input, ContentRepository existingInstance)
        {
            return new ContentRepository(input.ContentManager);
        }
    }
}

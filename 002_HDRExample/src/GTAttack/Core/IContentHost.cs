using Microsoft.Xna.Framework.Content;

namespace GTAttack.Core
{
    /// <summary>
    /// Something that loads its content through a ContentManager and lets go of it again.
    /// </summary>
    public interface IContentHost
    {
        /// <summary>
        /// Loads the content through the given manager.
        /// </summary>
        void LoadContent(IContentCatalogue catalogue, ContentManager manager);

        /// <summary>
        /// Lets go of the content loaded by LoadContent.
        /// </summary>
        void UnloadContent(IContentCatalogue catalogue);
    }
}

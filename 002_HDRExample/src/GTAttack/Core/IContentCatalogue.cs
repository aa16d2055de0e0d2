namespace GTAttack.Core
{
    /// <summary>
    /// A catalogue of content that a content host may load from besides its ContentManager. The
    /// game passes null everywhere, so no catalogue is ever provided.
    /// </summary>
    public interface IContentCatalogue
    {
    }
}

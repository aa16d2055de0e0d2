namespace GTAttack.Core
{
    /// <summary>
    /// Something that loads its content through a ContentManager and lets go of it again.
    /// GamePauseMenu has its own LoadContent and UnloadContent; nothing calls them through this
    /// interface, so it declares none.
    /// </summary>
    public interface IContentHost
    {
    }
}

// Stand-in for SunBurn's setting enums (SynapseGaming.LightingSystem.Core): the values the game
// passes to the engine. Only the values the game uses are declared.

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// Quality level of a rendering feature.
    /// </summary>
    public enum DetailPreference
    {
        Medium,
        High,
        Full
    }

    /// <summary>
    /// Texture filtering quality.
    /// </summary>
    public enum SamplingPreference
    {
        Moderate
    }

    /// <summary>
    /// Renderer the default managers are made for.
    /// </summary>
    public enum RenderingSystemType
    {
        Deferred
    }

    /// <summary>
    /// Collision system the default managers are made for.
    /// </summary>
    public enum CollisionSystemType
    {
        Discrete
    }

    /// <summary>
    /// How a scene object is drawn. Kept as a setting; nothing is drawn.
    /// </summary>
    public enum ObjectVisibility
    {
        None,
        Rendered,
        RenderedOnly,
        RenderedAndCastShadows
    }

    /// <summary>
    /// When a scene object asks to be updated. Kept as a setting: the object manager updates every
    /// object submitted to it once per update, whatever its UpdateType.
    /// </summary>
    public enum UpdateType
    {
        None,
        Automatic,
        Manual,
        Scripted,
        Always,
        Synchronous,
        BeforeGPU
    }
}

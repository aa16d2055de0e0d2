// Stand-in for SunBurn's ShadowType (SynapseGaming.LightingSystem.Shadows): the shadow setting of a
// light. Shadows are not drawn.

namespace SynapseGaming.LightingSystem.Shadows
{
    public enum ShadowType
    {
        None
    }
}

// Stand-in for SunBurn's PointLight (SynapseGaming.LightingSystem.Lights): a light that keeps its
// settings; lighting is not drawn.
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Shadows;

namespace SynapseGaming.LightingSystem.Lights
{
    /// <summary>
    /// How a light is computed.
    /// </summary>
    public enum LightingType
    {
        Realtime
    }

    public class PointLight
    {
        public Vector3 DiffuseColor { get; set; }

        public float Intensity { get; set; }

        public LightingType LightingType { get; set; }

        public float Radius { get; set; }

        public ShadowType ShadowType { get; set; }

        public Vector3 Position { get; set; }
    }
}

// Stand-in for SunBurn's SystemPreferences (SynapseGaming.LightingSystem.Core): quality settings
// handed to the managers. They are kept; nothing is drawn.

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// Settings passed to IManager.ApplyPreferences.
    /// </summary>
    public interface ISystemPreferences
    {
    }

    public class SystemPreferences : ISystemPreferences
    {
        public DetailPreference LightingDetail { get; set; }

        public DetailPreference EffectDetail { get; set; }

        public float MaxAnisotropy { get; set; }

        public DetailPreference PostProcessingDetail { get; set; }

        public DetailPreference ShadowDetail { get; set; }

        public float ShadowQuality { get; set; }

        public SamplingPreference TextureSampling { get; set; }
    }
}

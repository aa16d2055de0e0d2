// Stand-in for SunBurn's SunBurnBasicEffect (SynapseGaming.LightingSystem.Effects): a MonoGame
// BasicEffect with the engine's render settings.
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Effects
{
    public class SunBurnBasicEffect : BasicEffect, IRenderableEffect
    {
        public SunBurnBasicEffect(GraphicsDevice device)
            : base(device)
        {
        }

        public bool DoubleSided { get; set; }
    }
}

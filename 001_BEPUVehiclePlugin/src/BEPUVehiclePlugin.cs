using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using BEPUphysics;
using BEPUphysics.Vehicle;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using BEPUphysics.BroadPhaseEntries;

namespace BEPUVehiclePlugin
{
    /// <summary>
    /// SunBurn plugin for adding vehicle support associated with the BEPUphysics engine.
    /// </summary>
    public class BEPUVehiclePlugin : IPlugin
    {
        /// <summary>
        /// Shared by every wheel for drawing editor guide lines. It is created lazily on the first
        /// wheel draw, so it stays null until an attached wheel renders.
        /// </summary>
        internal static BasicEffect DefaultBasicEffect;

        /// <summary>
        /// Function is first called when the plugin is loaded by the content pipeline.
        /// </summary>
        /// <param name="sceneinterface">Scene interface the plugin should subscribe to when necessary.</param>
        public void Initialize(IManagerServiceProvider sceneinterface)
        {
        }

        public void Unload()
        {
            // The effect may never have been created, or may already have been disposed from a
            // wheel draw, so both cases are checked before disposing.
            if (DefaultBasicEffect != null && !DefaultBasicEffect.IsDisposed)
                DefaultBasicEffect.Dispose();
        }
    }
}

// Stand-in for SunBurn's SunBurnInterface (SynapseGaming.LightingSystem.Core): the game's scene
// interface. Creating one makes it the active scene interface and sets SunBurnCoreSystem.Instance.
// The console accepts its setting and shows nothing.
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Core
{
    public class SunBurnInterface : SceneInterface
    {
        public SunBurnInterface(GraphicsDeviceManager graphics)
        {
            SunBurnCoreSystem.Instance = new SunBurnCoreSystem(graphics);
        }

        public bool ShowConsole { get; set; }

        /// <summary>
        /// Registers the default object, light and render managers, and an editor when asked for
        /// one and none is registered yet.
        /// </summary>
        public void CreateDefaultManagers(RenderingSystemType renderingtype, CollisionSystemType collisiontype, bool createeditor)
        {
            AddManager(new ObjectManager(this));
            AddManager(new LightManager(this));
            AddManager(new RenderManager(this));
            if (createeditor && Editor == null)
                AddManager(new SunBurnEditor(this));
        }
    }
}

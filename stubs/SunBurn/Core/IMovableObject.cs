// Stand-in for SunBurn's IMovableObject (SynapseGaming.LightingSystem.Core): an object placed by a
// world matrix.
using Microsoft.Xna.Framework;

namespace SynapseGaming.LightingSystem.Core
{
    public interface IMovableObject
    {
        Matrix World { get; set; }
    }
}

// Stand-in for SunBurn's BaseComponentAutoSerialization<T> (SynapseGaming.LightingSystem.Components):
// a component whose members the engine saves by itself. Scenes are not written, so it adds nothing.

namespace SynapseGaming.LightingSystem.Components
{
    public abstract class BaseComponentAutoSerialization<T> : BaseComponent<T>
    {
    }
}

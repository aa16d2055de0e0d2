// Stand-in for SunBurn's BaseComponentManualSerialization<T> (SynapseGaming.LightingSystem.Components):
// a component that saves and restores its own data. The base methods store nothing.
using System.Runtime.Serialization;

namespace SynapseGaming.LightingSystem.Components
{
    public abstract class BaseComponentManualSerialization<T> : BaseComponent<T>
    {
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }
}

// Stand-in for SunBurn's SerializeMemberAttribute (SynapseGaming.LightingSystem.Serialization): marks
// a member the engine saves with a scene.
using System;

namespace SynapseGaming.LightingSystem.Serialization
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SerializeMemberAttribute : Attribute
    {
    }
}

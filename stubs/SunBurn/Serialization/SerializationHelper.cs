// Stand-in for SunBurn's SerializationHelper (SynapseGaming.LightingSystem.Serialization): writes a
// field into a SerializationInfo under a name and reads it back. Enums are stored by name.
using System;
using System.Runtime.Serialization;

namespace SynapseGaming.LightingSystem.Serialization
{
    public static class SerializationHelper
    {
        public static void SerializeFieldOrEnum<T>(ref T field, SerializationInfo info, string name)
        {
            if (typeof(T).IsEnum)
                info.AddValue(name, field.ToString());
            else
                info.AddValue(name, field, typeof(T));
        }

        /// <summary>
        /// Reads the named value into field. A missing value leaves field as it is, or throws a
        /// SerializationException when required.
        /// </summary>
        public static void DeserializeField<T>(ref T field, SerializationInfo info, string name, bool required = false)
        {
            if (!Contains(info, name, required))
                return;
            if (typeof(T).IsEnum)
                field = (T)Enum.Parse(typeof(T), info.GetString(name));
            else
                field = (T)info.GetValue(name, typeof(T));
        }

        /// <summary>
        /// Reads the named enum value into field, as DeserializeField does.
        /// </summary>
        public static void DeserializeEnum<T>(ref T field, SerializationInfo info, string name, bool required)
        {
            DeserializeField(ref field, info, name, required);
        }

        private static bool Contains(SerializationInfo info, string name, bool required)
        {
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == name)
                    return true;
            }
            if (required)
                throw new SerializationException("Missing value: " + name);
            return false;
        }
    }
}

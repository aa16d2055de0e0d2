// Stand-in for SunBurn's editor attributes (SynapseGaming.LightingSystem.Editor): they mark how the
// scene editor shows an object or property. The editor shows nothing, so they keep only the settings
// the game sets by name.
using System;

namespace SynapseGaming.LightingSystem.Editor
{
    /// <summary>
    /// Editor control used for a property.
    /// </summary>
    public enum ControlType
    {
        NumberPad,
        TransformVector
    }

    /// <summary>
    /// Marks an object type the editor can create.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EditorCreatedObjectAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a property shown in the editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EditorPropertyAttribute : Attribute
    {
        public EditorPropertyAttribute(bool visible)
        {
        }

        public string Description { get; set; }

        public int MajorGrouping { get; set; }

        public int MinorGrouping { get; set; }

        public ControlType ControlType { get; set; }
    }

    /// <summary>
    /// Range and precision of an editor number pad.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EditorNumberPadOptionsAttribute : Attribute
    {
        public EditorNumberPadOptionsAttribute(int decimalplaces, double min, double max, double step)
        {
        }
    }
}

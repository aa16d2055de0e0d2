// Stand-in for SunBurn's scene editor (SynapseGaming.LightingSystem.Editor): the editor is never
// attached and shows nothing.
using System;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Editor
{
    /// <summary>
    /// The editor as SceneInterface.Editor exposes it.
    /// </summary>
    public interface IEditor : IManager
    {
        bool EditorAttached { get; }
    }

    public class SunBurnEditor : BaseManager, IEditor
    {
        public SunBurnEditor(IManagerServiceProvider sceneinterface)
            : base(sceneinterface)
        {
        }

        public override Type ManagerType
        {
            get { return typeof(IEditor); }
        }

        /// <summary>
        /// Always false: no editor is attached.
        /// </summary>
        public bool EditorAttached
        {
            get { return false; }
        }
    }
}

/*
 * Attaches a static BEPU box physics body to a scene entity by holding it in a separate helper
 * entity. That helper entity follows the parent at Offset, expressed in the parent's local space.
 * The helper is submitted to and removed from the ObjectManager together with the component. On
 * each update its world transform is set from the parent's transform, so the box moves with the
 * parent.
 */
using Microsoft.Xna.Framework;
using BEPUPlugin.Components;
using GTAttack.Core;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Serialization;
using SynapseGaming.LightingSystem.Rendering;

namespace HDRExample.Vehicle
{
    public class SiraComponent : BaseComponentAutoSerialization<ISceneEntity>
    {

        private BEPUBox box;
        private SceneEntity boxparent;


        [EditorNumberPadOptions(1, -500, 500, 0.5)]
        [SerializeMember]
        public Vector3 Offset { get; set; }

        /// <summary>
        /// Fixed box size, assigned to each new box when the component is attached.
        /// </summary>
        private Vector3 BoxDimensions = new Vector3(75, 20, 3);

        /// <summary>
        /// boxparent is made once here and reused across attach and detach; only the box inside it
        /// is remade on each attach.
        /// </summary>
        public SiraComponent()
        {
            Offset = new Vector3(0, 5, 15);
            boxparent = new SceneEntity();
        }


        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();
            box = new BEPUBox();
            box.Mass = 10000;
            box.IsDynamic = false;


            boxparent.Components.Add(box);
            box.Dimensions = BoxDimensions;
        }



        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);
            if (manager is ObjectManager)
            {
                Application.SunBurn.ObjectManager.Submit(boxparent);
            }

        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);

            if (manager is ObjectManager)
            {
                Application.SunBurn.ObjectManager.Remove(boxparent);
            }


        }

        public override void OnRemovedFromParentObject()
        {
            base.OnRemovedFromParentObject();

            // Clearing the helper's components means a later attach adds one fresh box rather than
            // a second alongside the old one.
            boxparent.Components.Clear();
            box = null;


        }



        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);

            // Translation comes first, so the offset is turned by the parent's rotation. For
            // example, with the parent at the origin turned 180° about Y, the default offset
            // (0,5,15) puts the box at (0,5,-15).
            boxparent.World = Matrix.CreateTranslation(Offset) * ParentObject.World;


        }

    }
}

/*
 * Keeps a long-range trigger box lined up with the stretch of track its car is heading into. On
 * the first update it looks up the AI controller, or else the player controller, and it does so
 * only once; with neither, the box is never moved. Each update then takes the controller's target
 * interface and the one before it, and turns the box along the line between them at the car's
 * position.
 */
using Microsoft.Xna.Framework;

using SynapseGaming.LightingSystem.Serialization;
using SynapseGaming.LightingSystem.Core;

namespace HDRExample.Vehicle
{
    public class LongRangeTrigger : CarBoxTrigger
    {
        RaceDriverAbstractController controller =null;
        bool firstupdate =true;
        
        #region Constructor

        public LongRangeTrigger()
            : base()
        {
            ColliderRegion = ThreatRegion.LongRange;
        }

        #endregion


        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            if (firstupdate)
            {
                controller = this.ParentObject.Components.GetComponent<GI_RaceDriverAIController>(false);
                if (controller == null)
                {
                    controller = this.ParentObject.Components.GetComponent<PlayerControl>(false);
                }
                firstupdate = false;
            }

            if (controller != null)
            {
                int target = controller.GetCurrentTarget();
                TrackInterface nextInterface = TrackManager.GetInterface((target < 0) ? 0 : target);
                // A negative target uses interface 0 as next and the last interface as previous,
                // and target 0 also wraps its previous to the last one: with 10 interfaces, target
                // 0 gives previous 9.
                TrackInterface prevInterface = TrackManager.GetInterface((target < 0) ? TrackManager.GetInterfaceCount() - 1 : ((target == 0) ? TrackManager.GetInterfaceCount() - 1 : target - 1));

                if (prevInterface != null && nextInterface != null)
                {

                    // Inverting the look-at view matrix gives a transform at prev facing next.
                    // Translating by car minus prev then moves that frame onto the car, so off is
                    // applied in the rotated frame at the car's position.
                    this.entity.World = this.off * Matrix.Invert(Matrix.CreateLookAt(prevInterface.ParentObject.World.Translation,
                        nextInterface.ParentObject.World.Translation, Vector3.Up))
                         * Matrix.CreateTranslation(this.ParentObject.World.Translation - prevInterface.ParentObject.World.Translation);
                }
            }
        }
    }
}

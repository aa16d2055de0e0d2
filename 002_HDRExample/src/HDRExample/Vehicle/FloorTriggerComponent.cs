/*
 * Resets a car when it touches the floor mesh. The BEPU static mesh on the same entity raises a
 * collision event, and the handler asks the track manager which driver controller owns the other
 * collidable, then resets that car by its track ID.
 */
using GTAttack.Core;
using BEPUPlugin.Components;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// Resets any car that touches the floor mesh this component is attached to.
    /// </summary>
    public class FloorTriggerComponent : BaseComponentAutoSerialization<ISceneEntity>
    {
        private TrackManager trackmanager;
        private BEPUStaticMesh collision;

        #region Overrides

        public override void OnAddedToParentObject()
        {
            base.OnAddedToParentObject();

            trackmanager = Application.SunBurn.GetManager<TrackManager>(true);

            collision = ParentObject.Components.GetComponent<BEPUStaticMesh>(true);
            // Requires a BEPUStaticMesh on the parent. The generic handler is closed over the
            // physics StaticMesh type so that it matches the event's delegate.
            collision.CollisionDetected += new InitialCollisionDetectedEventHandler<StaticMesh>(CollisionDetected<StaticMesh>);
        }

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
        }

        #endregion

        public void CollisionDetected<StaticMesh>(StaticMesh mesh, Collidable collidable, CollidablePairHandler pair)
        {
            RaceDriverAbstractController controller = trackmanager.getOtherController(collidable);
            // Collidables that the track manager cannot map to a controller return null and are
            // ignored, so no reset happens.
            if (controller == null)
            {
                return;
            }

            trackmanager.ResetCar(controller.TrackManagerID);
        }
    }
}

/*
 * Car box trigger whose constructor sets its collider region to the right side; everything else
 * comes from CarBoxTrigger.
 */
using BEPUphysics.Collidables;
using BEPUPlugin.Components;
using BEPUphysics.Collidables.Events;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using SynapseGaming.LightingSystem.Rendering;
using BEPUphysics.Collidables.MobileCollidables;

namespace HDRExample.Vehicle
{
    class RightTrigger : CarBoxTrigger
    {
        public RightTrigger()
        {
            this.ColliderRegion = ThreatRegion.Right;
        }
        
    }




}

/*
 * Holds plain data records with no behaviour of their own: GI_RaceDriverAIThreatInfo groups one
 * threat's controller, contact point, distance and reporting trigger with the closest object in
 * front and its local Z. Nothing here fills or reads these fields, so callers own their meaning
 * and upkeep.
 */
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using HDRExample.Vehicle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using GTAttack.Core;

namespace HDRExample.Vehicle
{
    public class GI_RaceDriverLaneSpeedInfo
    {
        public void Clear()
        {
        }

    };
    public class GI_RaceDriverAIThreatInfo
    {
        public RaceDriverAbstractController controller;
        public Vector3 tiContact;
        public float tiDistance;
        public CarBoxTrigger tiTrigger;

        public RaceDriverAbstractController tiClosestFrontSpaceObject;

        public float tiClosestFrontSpaceObjectLocalZ;



    };
}

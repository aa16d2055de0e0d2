/*
 * Plain data record for one piece of track: the distances to the left and right walls, their
 * planes and the travel direction, with no behaviour beyond storing them.
 */
using Microsoft.Xna.Framework;

namespace HDRExample.Vehicle
{
    public class RaceTrackManager_TrackData
    {
        public float LeftWallDistance;
        public float RightWallDistance;
        public Plane LeftWallPlane;
        public Plane RightWallPlane;
        public Vector3 Direction;

        /// <summary>
        /// Leaves every field at its default of zero.
        /// </summary>
        public RaceTrackManager_TrackData()
        {

        }

        public RaceTrackManager_TrackData(float leftdist, float rightdist, Plane leftplane, Plane rightplane, Vector3 dir)
        {
            this.LeftWallDistance = leftdist;
            this.RightWallDistance = rightdist;
            this.LeftWallPlane = leftplane;
            this.RightWallPlane = rightplane;
            this.Direction = dir;
        }
    }
}

using Microsoft.Xna.Framework;

namespace HDRExample.Vehicle
{
    /// <summary>
    /// One point on a racing line, with its place along a segment, its recommended speed and its
    /// merge data.
    /// </summary>
    public class RaceTrackManager_RaceLineNode
    {
        /// <summary>
        /// Normalized position along a segment.
        /// </summary>
        public float T;
        /// <summary>
        /// Ordinary position in 3d space.
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// The recommended speed to travel along this node.
        /// </summary>
        public float Speed;

        //this is true if the node is a merge node.
        public bool isMerged;
        //Where this merged node merges into.
        public Lane_Merge NodeToMergeTo;

        public RaceTrackManager_RaceLineNode()
        {
            // The default node sits at the segment midpoint.
            T = 0.5f;
            Position = Vector3.Zero;
            Speed = 30.0f; //kph
            isMerged = false;
            NodeToMergeTo = Lane_Merge.Lane_Merge_One;
        }
        public RaceTrackManager_RaceLineNode(float t, Vector3 pos, float speed, bool m, Lane_Merge to)
        {
            T = t;
            Position = pos;
            Speed = speed;
            isMerged = m;
            NodeToMergeTo = to;
        }

        /// <summary>
        /// Gets the recommended speed.
        /// </summary>
        public float GetProcessedSpeed()
        {
            // The stored speed is returned unchanged.
            return Speed;
        }
    }
}

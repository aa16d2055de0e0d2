// Stand-in for ProjectMercury's RotationRange (ProjectMercury): a range for each rotation axis.
namespace ProjectMercury
{
    /// <summary>
    /// Ranges of the yaw, pitch and roll of released particles.
    /// </summary>
    public struct RotationRange
    {
        public Range Yaw;
        public Range Pitch;
        public Range Roll;
    }
}

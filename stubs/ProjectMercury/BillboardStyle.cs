// Stand-in for ProjectMercury's BillboardStyle (ProjectMercury): how particles face the camera.
namespace ProjectMercury
{
    public enum BillboardStyle
    {
        Rotate,
        Velocity,
        VelocityAligned,
        Directional,
        StretchedLarge
    }
}

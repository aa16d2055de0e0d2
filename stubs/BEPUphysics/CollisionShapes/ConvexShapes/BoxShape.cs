// Stand-in for BEPUphysics' BoxShape (BEPUphysics.CollisionShapes.ConvexShapes): only the target
// of a caller's using alias, so it has no members.
namespace BEPUphysics.CollisionShapes.ConvexShapes
{
    public class BoxShape
    {
    }
}

// Stand-in for BEPUphysics' BoxShape (BEPUphysics.CollisionShapes.ConvexShapes): it only gives the
// namespace that callers import a type, so it has no members.
namespace BEPUphysics.CollisionShapes.ConvexShapes
{
    public class BoxShape
    {
    }
}

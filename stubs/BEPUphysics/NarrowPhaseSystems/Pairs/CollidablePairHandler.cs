// Stand-in for BEPUphysics' CollidablePairHandler (BEPUphysics.NarrowPhaseSystems.Pairs): one
// overlapping pair, handed to the collision events.
namespace BEPUphysics.NarrowPhaseSystems.Pairs
{
    /// <summary>
    /// A pair of collidables whose boxes overlap. The same object is passed to both members'
    /// events, at the start and at the end of the pair.
    /// </summary>
    public class CollidablePairHandler
    {
        internal CollidablePairHandler()
        {
        }
    }
}

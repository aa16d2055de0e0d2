// Stand-in for BEPUphysics' Collidable (BEPUphysics.Collidables): a broad-phase entry that raises
// collision events.
using BEPUphysics.BroadPhaseEntries;
using BEPUphysics.NarrowPhaseSystems.Pairs;

namespace BEPUphysics.Collidables
{
    /// <summary>
    /// An entry that is told when a pair with another collidable begins and ends.
    /// </summary>
    public abstract class Collidable : BroadPhaseEntry
    {
        internal abstract void OnInitialCollisionDetected(Collidable other, CollidablePairHandler pair);

        internal abstract void OnCollisionEnded(Collidable other, CollidablePairHandler pair);
    }
}

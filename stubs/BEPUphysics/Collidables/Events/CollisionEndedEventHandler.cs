// Stand-in for BEPUphysics' CollisionEndedEventHandler (BEPUphysics.Collidables.Events).
using BEPUphysics.NarrowPhaseSystems.Pairs;

namespace BEPUphysics.Collidables.Events
{
    /// <summary>
    /// Called when <paramref name="sender"/> stops overlapping <paramref name="other"/>.
    /// </summary>
    public delegate void CollisionEndedEventHandler<T>(T sender, Collidable other, CollidablePairHandler pair);
}

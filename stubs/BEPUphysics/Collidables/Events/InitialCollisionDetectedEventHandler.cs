// Stand-in for BEPUphysics' InitialCollisionDetectedEventHandler (BEPUphysics.Collidables.Events).
using BEPUphysics.NarrowPhaseSystems.Pairs;

namespace BEPUphysics.Collidables.Events
{
    /// <summary>
    /// Called when <paramref name="sender"/> begins to overlap <paramref name="other"/>.
    /// </summary>
    public delegate void InitialCollisionDetectedEventHandler<T>(T sender, Collidable other, CollidablePairHandler pair);
}

// Stand-in for the event holder of a BEPUphysics collidable (BEPUphysics.Collidables.Events; name
// invented): the collision events the space raises for one collidable.
using BEPUphysics.NarrowPhaseSystems.Pairs;

namespace BEPUphysics.Collidables.Events
{
    /// <summary>
    /// The collision events of one collidable of type <typeparamref name="T"/>.
    /// </summary>
    public class CollisionEvents<T>
    {
        /// <summary>
        /// Raised once when a reported pair begins.
        /// </summary>
        public event InitialCollisionDetectedEventHandler<T> InitialCollisionDetected;

        /// <summary>
        /// Raised once when a reported pair ends.
        /// </summary>
        public event CollisionEndedEventHandler<T> CollisionEnded;

        internal void RaiseInitialCollisionDetected(T sender, Collidable other, CollidablePairHandler pair)
        {
            if (InitialCollisionDetected != null)
                InitialCollisionDetected(sender, other, pair);
        }

        internal void RaiseCollisionEnded(T sender, Collidable other, CollidablePairHandler pair)
        {
            if (CollisionEnded != null)
                CollisionEnded(sender, other, pair);
        }
    }
}

// Stand-in for BEPUphysics' BroadPhaseEntry (BEPUphysics.BroadPhaseEntries): what the space tests
// for overlap, with its collision rules and the component that owns it.
using BEPUphysics.CollisionRuleManagement;
using Microsoft.Xna.Framework;

namespace BEPUphysics.BroadPhaseEntries
{
    /// <summary>
    /// An object with a bounding box that the space pairs with others.
    /// </summary>
    public abstract class BroadPhaseEntry
    {
        private static int _nextId;

        /// <summary>
        /// Orders the two members of a pair, so each pair is kept once.
        /// </summary>
        internal readonly int Id = ++_nextId;

        protected BroadPhaseEntry()
        {
            CollisionRules = new CollisionRules();
        }

        /// <summary>
        /// Decides, through its group, which pairs are reported.
        /// </summary>
        public CollisionRules CollisionRules { get; private set; }

        /// <summary>
        /// The physics component (SunBurn glue) that created this entry, or null.
        /// </summary>
        public object ParentComponent { get; set; }

        /// <summary>
        /// The world-space box used to find overlapping pairs.
        /// </summary>
        internal abstract BoundingBox GetBoundingBox();
    }
}

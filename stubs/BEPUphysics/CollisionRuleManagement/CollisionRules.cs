// Stand-in for BEPUphysics' CollisionRules (BEPUphysics.CollisionRuleManagement): the rules of one
// collidable, reduced to its group.
namespace BEPUphysics.CollisionRuleManagement
{
    /// <summary>
    /// The collision rules of one collidable.
    /// </summary>
    public class CollisionRules
    {
        // Every collidable is in a group: one shared group until it is given its own.
        private static readonly CollisionGroup DefaultGroup = new CollisionGroup();

        /// <summary>
        /// The group whose pair rules apply to this collidable.
        /// </summary>
        public CollisionGroup Group { get; set; } = DefaultGroup;
    }
}

// Stand-in for BEPUphysics' CollisionRules (BEPUphysics.CollisionRuleManagement): the rules of one
// collidable, reduced to its group.
namespace BEPUphysics.CollisionRuleManagement
{
    /// <summary>
    /// The collision rules of one collidable.
    /// </summary>
    public class CollisionRules
    {
        /// <summary>
        /// The group whose pair rules apply to this collidable; null for none.
        /// </summary>
        public CollisionGroup Group { get; set; }
    }
}

// Stand-in for BEPUphysics' CollisionRule (BEPUphysics.CollisionRuleManagement).
namespace BEPUphysics.CollisionRuleManagement
{
    /// <summary>
    /// How the space treats a pair of collidables.
    /// </summary>
    public enum CollisionRule
    {
        /// <summary>The pair is found and reported.</summary>
        Normal,
        /// <summary>The pair is found and reported, but not pushed apart.</summary>
        NoSolver,
        /// <summary>The pair is never found, so nothing is reported.</summary>
        NoBroadPhase
    }
}

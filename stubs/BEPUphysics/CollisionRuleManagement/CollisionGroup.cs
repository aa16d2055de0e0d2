// Stand-in for BEPUphysics' CollisionGroup (BEPUphysics.CollisionRuleManagement): a group of
// collidables and the rules defined between groups.
using System.Collections.Generic;

namespace BEPUphysics.CollisionRuleManagement
{
    /// <summary>
    /// Collidables share rules through their group. A rule is defined for a pair of groups (or a
    /// group with itself); pairs without a rule are Normal.
    /// </summary>
    public class CollisionGroup
    {
        private static readonly Dictionary<(CollisionGroup, CollisionGroup), CollisionRule> _rules = new Dictionary<(CollisionGroup, CollisionGroup), CollisionRule>();

        public CollisionGroup()
        {
        }

        /// <summary>
        /// The number is accepted as the caller gives it. Groups are told apart by instance.
        /// </summary>
        public CollisionGroup(int id)
        {
        }

        /// <summary>
        /// Every group of the set gets <paramref name="selfRule"/> with itself and
        /// <paramref name="otherRule"/> with every other group of the set.
        /// </summary>
        public static void DefineCollisionRulesInSet(List<CollisionGroup> set, CollisionRule selfRule, CollisionRule otherRule)
        {
            foreach (CollisionGroup a in set)
                foreach (CollisionGroup b in set)
                    Define(a, b, a == b ? selfRule : otherRule);
        }

        public static void DefineCollisionRulesBetweenSets(List<CollisionGroup> a, List<CollisionGroup> b, CollisionRule rule)
        {
            foreach (CollisionGroup x in a)
                foreach (CollisionGroup y in b)
                    Define(x, y, rule);
        }

        public static void DefineCollisionRulesWithSet(CollisionGroup group, List<CollisionGroup> set, CollisionRule rule)
        {
            foreach (CollisionGroup y in set)
                Define(group, y, rule);
        }

        public static void RemoveCollisionRulesInSet(List<CollisionGroup> set)
        {
            foreach (CollisionGroup a in set)
                foreach (CollisionGroup b in set)
                    Remove(a, b);
        }

        public static void RemoveCollisionRulesBetweenSets(List<CollisionGroup> a, List<CollisionGroup> b)
        {
            foreach (CollisionGroup x in a)
                foreach (CollisionGroup y in b)
                    Remove(x, y);
        }

        public static void RemoveCollisionRulesWithSet(CollisionGroup group, List<CollisionGroup> set)
        {
            foreach (CollisionGroup y in set)
                Remove(group, y);
        }

        /// <summary>
        /// The rule between two groups (either may be null); Normal when none is defined.
        /// </summary>
        internal static CollisionRule GetRule(CollisionGroup a, CollisionGroup b)
        {
            CollisionRule rule;
            return _rules.TryGetValue((a, b), out rule) ? rule : CollisionRule.Normal;
        }

        private static void Define(CollisionGroup a, CollisionGroup b, CollisionRule rule)
        {
            _rules[(a, b)] = rule;
            _rules[(b, a)] = rule;
        }

        private static void Remove(CollisionGroup a, CollisionGroup b)
        {
            _rules.Remove((a, b));
            _rules.Remove((b, a));
        }
    }
}

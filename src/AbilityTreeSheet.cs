/*
 * Holds the serialized ability tree and works out a display state for each node.
 * ComputeUnlockableAbilities reads how many level-ups each initial ability has and sorts every
 * node into one of four states: unlocked and lockable, unlocked and not lockable, unlockable, or
 * not unlockable. An unlocked node stays unlocked if it is pinned or if another unlocked node
 * requires it. Node holds one ability with its position, base cost and prerequisites.
 * GetDescription asks a Ghost for a state map to choose between a cost text and a learned label.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace TORVAVIA
{
    /// <summary>
    /// Abilityまでのつながり
    /// </summary>
    public class AbilityTreeSheet : ScriptableObject
    {
        [SerializeField]
        Node[] nodes;

        HashSet<Ability> abilities;

        public Node[] Nodes => nodes;

        /// <summary>
        /// Built once on first read from the nodes' abilities and then cached, so later changes to
        /// nodes do not show up here; duplicate abilities collapse into one entry.
        /// </summary>
        public HashSet<Ability> Abilities => abilities ?? (abilities = new HashSet<Ability>(nodes.Select(a => a.Ability)));

        //特技表示ボタンの分類
        public enum NodeState
        {
            UnlockedAndLockable,
            Unlockable,
            NotUnlockable,
            UnlockedAndNotLockable,
        }

        /// <summary>
        /// An ability counts as unlocked when the count stored under its initialLevelAbility has
        /// reached its levelUppedCount, e.g. stored 2 with levelUppedCount 3 gives false; a missing
        /// key also gives false.
        /// </summary>
        static bool IsUnlocked(Dictionary<Ability, int> levelUppedCounts, Ability target)
        {
            int v;
            if (levelUppedCounts.TryGetValue(target.initialLevelAbility, out v))
            {
                return v >= target.levelUppedCount;
            }
            return false;
        }

        /// <summary>
        /// [RETURN] nodeStateMap : N個のAbilityDisplayの状態を保管する
        /// </summary>
        public void ComputeUnlockableAbilities(Dictionary<Ability, int> abilityLevelUppedCounts, List<Ability> notLockableAbilities, out Dictionary<Node, NodeState> nodeStateMap)
        {
            // Dictionary.Add throws if the same Node instance appears twice in nodes.
            nodeStateMap = new Dictionary<Node, NodeState>();

            var unlockedNodes = nodes.Where(a => IsUnlocked(abilityLevelUppedCounts, a.Ability));
            // Collects every prerequisite of the already unlocked nodes; ToList runs the deferred
            // query once instead of once per Any call below.
            var lockableAbilities = unlockedNodes.SelectMany(a => a.RequiredAbilities).ToList();

            foreach (var node in nodes)
            {
                if (IsUnlocked(abilityLevelUppedCounts, node.Ability))
                {
                    if (notLockableAbilities.Contains(node.Ability))
                    {
                        nodeStateMap.Add(node, NodeState.UnlockedAndNotLockable);
                    }
                    else if (lockableAbilities.Any(a => node.Ability == a))
                    {
                        // An unlocked node that some unlocked node requires cannot be locked again
                        // without cutting that node off, so it gets the same state as an
                        // explicitly pinned one.
                        nodeStateMap.Add(node, NodeState.UnlockedAndNotLockable);
                    }
                    else
                    {
                        nodeStateMap.Add(node, NodeState.UnlockedAndLockable);
                    }
                }
                else
                {
                    // All returns true on an empty list, so a locked node with no prerequisites is
                    // always Unlockable.
                    bool isUnlockable = node.RequiredAbilities.All(a => IsUnlocked(abilityLevelUppedCounts, a));
                    if (isUnlockable)
                    {
                        nodeStateMap.Add(node, NodeState.Unlockable);
                    }
                    else
                    {
                        nodeStateMap.Add(node, NodeState.NotUnlockable);
                    }
                }
            }
        }

        /// <summary>
        /// 接続情報
        /// </summary>
        [System.Serializable]
        public class Node
        {
            [SerializeField]
            Ability ability;
            [SerializeField]
            Vector2 position;
            [SerializeField]
            int cost;
            [SerializeField]
            List<Ability> requiredAbilities;

            public Node(Ability ability, Vector2 position, int cost, List<Ability> requiredAbilities)
            {
                this.ability = ability;
                this.position = position;
                this.cost = cost;
                this.requiredAbilities = requiredAbilities;
            }

            public Ability Ability => ability;
            public Vector2 Position => position;

            public int GetCost(Dictionary<Ability, int> levelUppedCounts)
            {
                // The sum of all level-ups plus the number of entries, e.g. counts {2, 1} give 3 +
                // 2 = 5, which misses the first band and costs one less than the base.
                int r = levelUppedCounts.Values.Sum() + levelUppedCounts.Count;
                if (r < 5) return cost - 2;
                if (r < 10) return cost - 1;
                return cost;
            }

            public List<Ability> RequiredAbilities => requiredAbilities;

            public string GetDescription(Ghost ghost)
            {
                ghost.ComputeUnlockableAbilities(out var stateMap);

                // A node missing from the ghost's map, or not yet unlocked, shows its cost and
                // description; either unlocked state shows the fixed learned label.
                if (!stateMap.TryGetValue(this, out var nodeState) ||
                    nodeState == NodeState.NotUnlockable ||
                    nodeState == NodeState.Unlockable)
                {
                    return "Cost " + GetCost(ghost.AbilityLevelUppedCounts) + System.Environment.NewLine + ability.description;
                }

                return "習得済み";
            }
        }
    }
}

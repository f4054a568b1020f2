/*
 * Holds one party character's progression on top of its Shell: level, experience, ability points
 * per job, unlocked ability levels, equipment slots and manual stat raises.
 * SetInitialStatusAtParty seeds a fresh character, and Serialize and Deserialize round-trip all of
 * this through a string-keyed dictionary. ComputeUnitStatus layers these values on the shell's
 * base status to produce battle stats. ComputeUnlockableAbilities passes the same unlock counts,
 * plus passives, to the current job's ability tree. Lock, Unlock and Deserialize each end by
 * rebuilding UnlockedAbilityCount through RefreshMasteredJobs.
 */
using System;

using System.Collections.Generic;

using System.Linq;

namespace TORVAVIA
{
    public class Ghost
    {
        /// <summary>
        /// Raw stored name. When it is null or empty, the Name getter falls back to the shell's
        /// display name. Serialize writes this raw value, not the fallback, so an unnamed ghost
        /// stays unnamed after reloading.
        /// </summary>
        private string name;

        /// <summary>
        /// A fresh value is created for each construction, and Deserialize replaces it with the
        /// stored id.
        /// </summary>
        public Guid Id { get; private set; }

        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                    return Shell.DisplayName;
                else
                    return name;
            }
            set { name = value; }
        }

        public int Level { get; set; }

        public int Experience { get; set; }

        /// <summary>
        /// Number of manual raises per status type, which ComputeUnitStatus adds onto the base
        /// status. A type that was never raised has no entry.
        /// </summary>
        Dictionary<StatusType, int> statusUppedCounts = new Dictionary<StatusType, int>();

        public readonly Shell Shell;

        /// <summary>
        /// Ability points available per job. TryLevelUp adds one point for the current job for each
        /// level gained.
        /// </summary>
        public IntDictionary<Job> UnlockAbilityPoints { get; set; }

        /// <summary>
        /// Keyed by each ability's initial-level form. The value is how many level-ups of that
        /// ability are unlocked, so 0 means only the initial level is unlocked.
        /// </summary>
        public Dictionary<Ability, int> AbilityLevelUppedCounts { get; private set; }

        /// <summary>
        /// Holds one entry per shell equipment slot, and null marks an empty slot.
        /// </summary>
        public EquipableArticle[] EquipArticles { get; private set; }

        /// <summary>
        /// Rebuilt by RefreshMasteredJobs. For each changeable job, it holds how many unlocked
        /// ability levels appear in that job's tree.
        /// </summary>
        public Dictionary<Job, int> UnlockedAbilityCount { get; private set; }

        public Job Job { get; set; }

        public Ghost(Shell shell)
        {
            Id = Guid.NewGuid();

            this.Shell = shell;
            AbilityLevelUppedCounts = new Dictionary<Ability, int>();
            UnlockAbilityPoints = new IntDictionary<Job>();
            // The shell fixes the slot count at construction. SetInitialStatusAtParty and
            // Deserialize refill this array rather than resizing it.
            EquipArticles = new EquipableArticle[shell.EquipmentSlotCount];
            UnlockedAbilityCount = new Dictionary<Job, int>();
        }

        /// <summary>
        /// Resets the character for joining the party at the given level and job. Ability unlocks
        /// are cleared and re-seeded from the job, and equipment is reset to the shell's initial
        /// gear.
        /// </summary>
        public void SetInitialStatusAtParty(int level, Job job)
        {
            this.Level = level;
            AbilityLevelUppedCounts.Clear();
            Job = job;

            // Job is tested as a bool, so when there is no job the ability setup is skipped and
            // UnlockAbilityPoints is left untouched.
            if (Job)
            {
                // Points start at 5 and grow by one per level above 1, so level 4 gives 5 + 3 = 8
                // before the costs of the initial abilities are subtracted.
                UnlockAbilityPoints[Job] = 5 + (level - 1);
                foreach (var it in Job.InitialUnlockedAbilities)
                {
                    // Each cost comes from the node whose ability matches. It is computed against
                    // the counts as they stand before this ability is added, so abilities added
                    // earlier are visible to later cost calls. First throws if the tree has no
                    // node for an initial ability.
                    UnlockAbilityPoints[Job] -= Job.AbilityTreeSheet.Nodes.First(a => a.Ability == it).GetCost(AbilityLevelUppedCounts);
                    this.AbilityLevelUppedCounts.Add(it.initialLevelAbility, it.levelUppedCount);
                }
            }

            // Slots beyond the shell's initial equipment list stay empty. Initial entries beyond
            // the slot count are ignored.
            for (int i = 0; i < this.EquipArticles.Length; i++)
            {
                this.EquipArticles[i] = null;
                if (i < this.Shell.InitialEquipments.Length)
                    this.EquipArticles[i] = this.Shell.InitialEquipments[i];
            }
        }

        public UnitStatus ComputeUnitStatus(PartyType party, int rank)
        {
            var us = Shell.ComputeStatus(Level, rank, Job);

            foreach (var it in this.statusUppedCounts)
            {
                us.BaseStatus[it.Key] += it.Value;
            }

            // The buffer is one static dictionary shared by every Ghost and reused instead of
            // allocated per call. Its contents are only valid until the next ComputeUnitStatus
            // call.
            if (enableAbilityLevelUppedCountBuffer == null)
            {
                enableAbilityLevelUppedCountBuffer = new Dictionary<Ability, int>();
            }
            else
            {
                enableAbilityLevelUppedCountBuffer.Clear();
            }

            var enableAbilityLevelUppedCounts = enableAbilityLevelUppedCountBuffer;

            foreach (var uppedCount in AbilityLevelUppedCounts)
            {
                var ability = uppedCount.GetAbility();

                int cur;
                // Keeps the highest level-up count seen for each base ability.
                if (enableAbilityLevelUppedCounts.TryGetValue(uppedCount.Key, out cur))
                {
                    enableAbilityLevelUppedCounts[uppedCount.Key] = Math.Max(cur, uppedCount.Value);
                }
                else
                {
                    enableAbilityLevelUppedCounts[uppedCount.Key] = uppedCount.Value;
                }
            }

            foreach (var uppedCount in enableAbilityLevelUppedCounts)
            {
                // Makes one AddAbility call per base-ability entry, passing the ability that the
                // entry resolves to.
                us.AddAbility(uppedCount.GetAbility());
            }

            foreach (var article in EquipArticles)
            {
                // Empty slots are null and are skipped.
                if (article != null)
                {
                    foreach (var status in article.Statuses)
                    {
                        us.Merge(status);
                    }
                }
            }
            return us;
        }

        /// <summary>
        /// For example, an ability stored with count 2 has levels 0, 1 and 2 checked, so it adds up
        /// to 3 to a job whose tree contains all three levels.
        /// </summary>
        void RefreshMasteredJobs()
        {
            this.UnlockedAbilityCount.Clear();
            foreach (var job in this.Shell.ChangeableJobs)
            {
                var masteredCount = 0;

                foreach (var it in this.AbilityLevelUppedCounts)
                {
                    // The range is inclusive, so a count of 0 still checks the initial level.
                    for (int level = 0; level < it.Value + 1; level++)
                    {
                        var ability = it.Key.GetAbilityWithLevelUppedCount(level);
                        if (job.AbilityTreeSheet.Abilities.Contains(ability))
                            masteredCount++;
                    }
                }

                UnlockedAbilityCount.Add(job, masteredCount);
            }
        }

        /// <summary>
        /// Steps an ability back one level. Locking the level at count 2 stores 1, and locking the
        /// initial level (count 0) removes the entry. The stored value is set from the given
        /// ability's level, not decremented from the current stored value.
        /// </summary>
        public void Lock(Ability ability)
        {
            if (ability.levelUppedCount == 0)
                AbilityLevelUppedCounts.Remove(ability.initialLevelAbility);
            else
                AbilityLevelUppedCounts[ability.initialLevelAbility] = ability.levelUppedCount - 1;

            RefreshMasteredJobs();
        }

        /// <summary>
        /// Only raises the stored count and never lowers it. Unlocking count 1 when 3 is stored
        /// leaves 3.
        /// </summary>
        public void Unlock(Ability ability)
        {
            int currentLevelUppedCount;
            if (AbilityLevelUppedCounts.TryGetValue(ability.initialLevelAbility, out currentLevelUppedCount))
            {
                if (currentLevelUppedCount < ability.levelUppedCount)
                    AbilityLevelUppedCounts[ability.initialLevelAbility] = ability.levelUppedCount;
            }
            else
            {
                AbilityLevelUppedCounts.Add(ability.initialLevelAbility, ability.levelUppedCount);
            }

            RefreshMasteredJobs();
        }

        /// <summary>
        /// Works on a copy, so merging in passives does not change the ghost's own unlock counts.
        /// </summary>
        public void ComputeUnlockableAbilities(out Dictionary<AbilityTreeSheet.Node, AbilityTreeSheet.NodeState> nodeStateMap)
        {
            var levelUppedCounts = new Dictionary<Ability, int>(this.AbilityLevelUppedCounts);

            var us = Shell.ComputeStatus(Level, 0, Job);//rankは影響しないので0指定

            var passiveAbilities = us.Abilities; //パッシブは自動習得しておく
            // Passive abilities from the computed status are merged with the same keep-the-highest
            // rule as Unlock, so the tree sheet sees them alongside real unlocks.
            foreach (var ability in us.Abilities)
            {
                int currentLevelUppedCount;
                if (levelUppedCounts.TryGetValue(ability.initialLevelAbility, out currentLevelUppedCount))
                {
                    if (currentLevelUppedCount < ability.levelUppedCount)
                        levelUppedCounts[ability.initialLevelAbility] = ability.levelUppedCount;
                }
                else
                {
                    levelUppedCounts[ability.initialLevelAbility] = ability.levelUppedCount;
                }
            }

            // Job must be set here. The tree sheet fills nodeStateMap.
            Job.AbilityTreeSheet.ComputeUnlockableAbilities(levelUppedCounts, passiveAbilities, out nodeStateMap);
        }

        /// <summary>
        /// Builds a plain dictionary for JSON. References are stored by name, the shell as its
        /// ShellType int, and stat-raise keys as StatusType ints. Deserialize reads the same keys
        /// back.
        /// </summary>
        public Dictionary<string, object> Serialize()
        {
            var equipArticles = new string[this.EquipArticles.Length];
            for (int i = 0; i < equipArticles.Length; i++)
            {
                if (this.EquipArticles[i] != null)
                    equipArticles[i] = this.EquipArticles[i].name;
            }

            return new Dictionary<string, object>
            {
                { "id", Id.ToString() },
                { "shell", (int)Shell.ShellType },
                { "level", Level },
                { "job", Job.name },
                { "name", name },
                { "experience", Experience },
                { "unlockAbilityPoints", this.UnlockAbilityPoints.ToDictionary(a => a.Key.name, a => a.Value) },
                { "abilityLevelUppedCounts", AbilityLevelUppedCounts.ToDictionary(a => a.Key.initialLevelAbility.name, a => a.Value) },
                { "equipArticles", this.EquipArticles.Select(a => a == null ? null : a.name).ToList() },
                { "statusUppedCounts", statusUppedCounts.ToDictionary(a => (int)a.Key, a => a.Value) }
            };
        }

        /// <summary>
        /// Rebuilds a Ghost from Serialize output. The shell is loaded first because it fixes the
        /// number of equipment slots.
        /// </summary>
        public static Ghost Deserialize(Dictionary<string, object> dict)
        {
            var shell = ShellTypeExpand.Load(dict.GetValue<ShellType>("shell"));
            var ghost = new Ghost(shell);

            ghost.Id = new Guid(dict.GetValue<string>("id"));
            ghost.Level = dict.GetValue<int>("level");
            ghost.Experience = dict.GetValue<int>("experience");

            ghost.Job = Job.Load(dict.GetValue<string>("job"));
            ghost.Name = dict.GetValue<string>("name");

            // The unlockAbilityPoints map is optional and defaults to empty. Values go through
            // Convert.ToInt32 because numbers parsed from JSON may arrive as other numeric types.
            ghost.UnlockAbilityPoints = new IntDictionary<Job>(dict.TryGetValue("unlockAbilityPoints", new Dictionary<string, object>()).ToDictionary(a => Job.Load(a.Key), a => Convert.ToInt32(a.Value)));
            // An optional single unlockAbilityPoint value is added to the current job's points;
            // when the key is absent it counts as 0.
            ghost.UnlockAbilityPoints[ghost.Job] += dict.TryGetValue("unlockAbilityPoint", 0);

            ghost.AbilityLevelUppedCounts = dict.GetValue<Dictionary<string, object>>("abilityLevelUppedCounts").ToDictionary(a => Ability.Load(a.Key), a => Convert.ToInt32(a.Value));
            // The JSON round trip turns the StatusType int keys into strings, so they are parsed
            // back with Convert.ToInt32.
            ghost.statusUppedCounts = dict.GetValue<Dictionary<string, object>>("statusUppedCounts").ToDictionary(a => (StatusType)Convert.ToInt32(a.Key), a => Convert.ToInt32(a.Value));

            for (int i = 0; i < ghost.EquipArticles.Length; i++)
            {
                ghost.EquipArticles[i] = null;
            }
            // If equipArticles is missing, every slot stays empty. Otherwise entries fill the
            // slots in order from index 0, and null or empty names leave the slot empty.
            if (dict.ContainsKey("equipArticles"))
            {
                var equipArticles = dict.GetValue<List<object>>("equipArticles");

                var index = 0;
                foreach (string equipArticle in equipArticles)
                {
                    if (string.IsNullOrEmpty(equipArticle))
                    {
                        ghost.EquipArticles[index] = null;
                    }
                    else
                    {
                        // An article that loads but is not an EquipableArticle becomes null
                        // through the as cast.
                        ghost.EquipArticles[index] = Article.Load(equipArticle) as EquipableArticle;
                    }
                    index++;
                }
            }

            // UnlockedAbilityCount is not serialized, so it is rebuilt from the loaded counts.
            ghost.RefreshMasteredJobs();

            return ghost;
        }

        /// <summary>
        /// 経験値を処理してレベルアップさせる
        /// </summary>
        /// <returns>レベルアップした回数</returns>
        public int TryLevelUp()
        {
            var before = Level;

            // For example, with a per-level threshold of 100 and 250 experience, the loop runs
            // twice. That leaves 50 experience, raises the level by 2 and adds two points for the
            // current job.
            while (Experience >= Constants.ExperienePerLevel)
            {
                Experience -= Constants.ExperienePerLevel;
                Level++;
                UnlockAbilityPoints[Job]++;
            }

            return Level - before;
        }

        public void StatusUp(StatusType status)
        {
            // The first raise creates the entry at 0 so that the increment below starts from it.
            if (!statusUppedCounts.ContainsKey(status))
            {
                statusUppedCounts[status] = 0;
            }
            statusUppedCounts[status]++;
        }

        public int GetStatusUppedCount(StatusType status)
        {
            int r;
            // A missing status type leaves r at its default, so 0 is returned.
            statusUppedCounts.TryGetValue(status, out r);
            return r;
        }

        /// <summary>
        /// True when the shell offers at least one changeable job.
        /// </summary>
        public bool JobChangable
        {
            get
            {
                return this.Shell.ChangeableJobs.Length > 0;
            }
        }

        /// <summary>
        /// Shared by all instances. It is allocated by the first ComputeUnitStatus call and cleared
        /// on each later call.
        /// </summary>
        static Dictionary<Ability, int> enableAbilityLevelUppedCountBuffer;

        /// <summary>
        /// Returns true only if this shell may use the article and its slot-type flags do not
        /// overlap those of the articles in the other slots. For example, other slots holding flags
        /// 1 and 2 give a union of 3, so a candidate with flag 2 is rejected while one with flag 4
        /// is accepted.
        /// </summary>
        public bool IsChangeableEquipment(EquipableArticle article, int slot)
        {
            if (!article.IsUser(this.Shell))
                return false;

            var currentSlotTypes = EquipmentSlotTypes.None;

            for (int i = 0; i < this.EquipArticles.Length; i++)
            {
                // The target slot is skipped because its current article would be replaced.
                if (i == slot)
                    continue;

                if (!EquipArticles[i])
                    continue;

                currentSlotTypes = currentSlotTypes | EquipArticles[i].SlotTypes;
            }

            if ((currentSlotTypes & article.SlotTypes) != 0)
                return false;

            return true;
        }
    }
}

/*
 * Holds the single current game state: the party of ghosts, the summoner, battle slots, an
 * optional ally, item stock, money, chapter progress, counters, flags and play time. Each factory
 * builds a fresh instance, stores it in Instance and fills it either by creating ghosts or by
 * parsing JSON through Deserialize. Serialize writes the same keys that Deserialize reads. Party,
 * summoner and slot entries are saved as ghost ids that point into the "ghosts" list, so that list
 * has to be loaded before the other entries can be resolved. Item methods keep stock plus items
 * equipped on party members within each article's Capacity.
 */
namespace TORVAVIA
{
    using MiniJSON;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public sealed class GameData
    {
        private static GameData instance;
        public bool started;
        /// <summary>
        /// Taken at construction, so PlayTime counts from the moment this instance was made,
        /// whether it was newly created or loaded.
        /// </summary>
        private readonly float initializedTime;

        private GameData()
        {
            this.initializedTime = Time.realtimeSinceStartup;
            this.ArticleCounts = new IntDictionary<Article>();
            this.ArticleSoldToShopCounts = new IntDictionary<Article>();
            this.Ghosts = new List<Ghost>();
            this.PartyGhosts = new List<Ghost>();
            // Fixed-length array in which null marks an empty battle slot. AddSlave fills the
            // first null entry.
            this.BattleSlaves = new Ghost[Constants.MaxBattleMemberSlaveCount];
            this.ClearedChapters = new HashSet<ChapterType>();
            this.PlayLog = new PlayLog();
            this.BoughtStatusUpArticleCounts = new IntDictionary<StatusType>();
            this.FlagManager = new FlagManager();
        }

        /// <summary>
        /// Builds a new game: a summoner, one slave per shell, and a starting stack of one article.
        /// Slaves fill battle slots in array order. Once every slot is taken, further slaves join
        /// only the party.
        /// </summary>
        private static GameData Create(ShellType[] shells)
        {
            // Instance is assigned first because every following step works through it.
            Instance = new GameData();
            Ghost summoner = Instance.CreateGhost(ShellType.サモナー);
            // 30 goes into the same parameter that CreateAlly fills with its level.
            summoner.SetInitialStatusAtParty(30, summoner.Shell.DefaultJob);
            Instance.SetSummoner(summoner);
            CharacterName name = CharacterName.Load();
            List<string> usedNames = new List<string>();
            for (int i = 0; i < shells.Length; i++)
            {
                ShellType type = shells[i];
                Ghost slave = Instance.CreateGhost(type);
                // usedNames keeps each chosen name out of later picks, so the slaves get distinct
                // names.
                string slaveName = name.Choice(slave.Shell.SexType, usedNames);
                usedNames.Add(slaveName);
                slave.Name = slaveName;
                slave.SetInitialStatusAtParty(30, slave.Shell.DefaultJob);
                Instance.AddSlave(slave);
            }
            Article article = Article.Load("薬草");
            // AddArticle applies the article's Capacity, so fewer than 5 are stocked if Capacity
            // is lower.
            Instance.AddArticle(article, 5);
            return Instance;
        }

        /// <summary>
        /// Loads the bundled "trial" asset as the initial game. The decrypted text is JSON, and its
        /// "gameData" entry is a second JSON string in the format Deserialize reads.
        /// </summary>
        public static GameData CreateInitialData()
        {
            TextAsset asset = Resources.Load<TextAsset>("trial");
            Dictionary<string, object> dict = (Dictionary<string, object>) Json.Deserialize(CryptUtil.Decrypt(asset.bytes));
            string json = dict.GetValue<string>("gameData");
            object data = Json.Deserialize(json);
            Instance = new GameData();
            Instance.Deserialize((Dictionary<string, object>) data);
            // Replaces the money that was loaded from the asset with 20000 (0x4e20).
            Instance.Money = 0x4e20;
            CharacterName name = CharacterName.Load();
            List<string> usedNames = new List<string>();
            foreach (Ghost ghost in Instance.Ghosts)
            {
                // Only the summoner keeps its stored name. Every other ghost gets a fresh,
                // distinct name drawn by sex.
                if (ghost != Instance.Summoner)
                {
                    ghost.Name = name.Choice(ghost.Shell.SexType, usedNames);
                    usedNames.Add(ghost.Name);
                }
            }
            return Instance;
        }

        public static GameData Create(SaveData saveData)
        {
            Instance = new GameData();
            string json = saveData.GameDataJsonString;
            object data = Json.Deserialize(json);
            Instance.Deserialize((Dictionary<string, object>) data);
            return Instance;
        }

        public static void Destroy()
        {
            Instance = null;
        }

        /// <summary>
        /// Produces a MiniJSON-ready dictionary. Ghosts are written in full once under "ghosts".
        /// Party, summoner and slots hold only Guid strings, so shared ghosts are not duplicated.
        /// </summary>
        public Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("money", this.Money);
            dictionary.Add("started", this.started);
            dictionary.Add("ghosts", (from a in Ghosts select a.Serialize()).ToList<Dictionary<string, object>>());
            dictionary.Add("partyGhosts", (from a in PartyGhosts select a.Id.ToString()).ToList<string>());
            dictionary.Add("summoner", Summoner.Id.ToString());
            if (this.Ally != null)
            {
                dictionary.Add("ally", this.Ally.Serialize());
            }
            // Null slots are written as null so that the position of each slot survives a round
            // trip.
            dictionary.Add("slaves", (from a in BattleSlaves select (a == null) ? null : (object) a.Id.ToString()).ToList<object>());
            // Articles are keyed by asset name. Deserialize loads them back with Article.Load.
            dictionary.Add("articleCounts", ArticleCounts.ToDictionary<KeyValuePair<Article, int>, string, object>(a => a.Key.name, a => a.Value));
            dictionary.Add("articleSoldToShopCounts", ArticleSoldToShopCounts.ToDictionary<KeyValuePair<Article, int>, string, object>(a => a.Key.name, a => a.Value));
            dictionary.Add("clearedChapters", ClearedChapters.Cast<int>().ToList<int>());
            if (LastChapter.HasValue)
            {
                dictionary.Add("lastChapter", (int) LastChapter.Value);
            }
            dictionary.Add("playTime", this.PlayTime);
            dictionary.Add("playLog", this.PlayLog.Serialize());
            dictionary.Add("worstedCount", this.WorstedCount);
            dictionary.Add("clearedCount", this.ClearedCount);
            dictionary.Add("savedCount", this.SavedCount);
            dictionary.Add("flags", this.FlagManager.ToJson());
            // Keys are StatusType values cast to int. On read they come back as strings, which is
            // why Deserialize parses pair.Key.
            dictionary.Add("boughtStatusUpArticleCounts", BoughtStatusUpArticleCounts.ToDictionary<KeyValuePair<StatusType, int>, int, int>(a => (int) a.Key, a => a.Value));
            return dictionary;
        }

        /// <summary>
        /// Restores state from a Serialize dictionary. Keys read with TryGetValue fall back to the
        /// given defaults when absent. Keys tested with ContainsKey keep their cleared or
        /// constructor values when absent.
        /// </summary>
        private void Deserialize(Dictionary<string, object> dict)
        {
            this.Money = dict.GetValue<int>("money");
            this.started = dict.GetValue<bool>("started");
            this.WorstedCount = dict.GetValue<int>("worstedCount");
            this.Ghosts.Clear();
            // Ghosts are filled before any lookup below, because party, summoner and slots resolve
            // their ids against this list.
            foreach (Dictionary<string, object> dictionary in dict.GetValue<List<object>>("ghosts"))
            {
                this.Ghosts.Add(Ghost.Deserialize(dictionary));
            }
            // An id with no matching ghost gives a null entry, since List.Find returns null.
            this.PartyGhosts = (from a in dict.GetValue<List<object>>("partyGhosts") select new Guid(Convert.ToString(a))).Select<Guid, Ghost>(guid => this.Ghosts.Find(a => (a.Id == guid))).ToList<Ghost>();
            Guid id = new Guid(dict.GetValue<string>("summoner"));
            this.Summoner = this.Ghosts.Find(a => (a.Id == id));
            if (dict.ContainsKey("ally"))
            {
                // The ally is deserialized as a standalone ghost and is not added to Ghosts.
                this.Ally = Ghost.Deserialize(dict.GetValue<Dictionary<string, object>>("ally"));
            }
            else
            {
                this.Ally = null;
            }
            if (dict.ContainsKey("slaves"))
            {
                // The array length follows the saved list, not MaxBattleMemberSlaveCount.
                this.BattleSlaves = dict.GetValue<List<object>>("slaves").Select<object, Ghost>(delegate (object a) {
                    if (a == null)
                    {
                        return null;
                    }
                    Guid guid = new Guid(Convert.ToString(a));
                    return this.Ghosts.Find(ghost => ghost.Id == guid);
                }).ToArray<Ghost>();
            }
            this.ArticleCounts.Clear();
            if (dict.ContainsKey("articleCounts"))
            {
                foreach (KeyValuePair<string, object> pair in dict.GetValue<Dictionary<string, object>>("articleCounts"))
                {
                    Article article = Article.Load(pair.Key);
                    // Unity's bool conversion on the loaded asset skips names that no longer load,
                    // so those entries are dropped.
                    if (article)
                    {
                        this.ArticleCounts[article] = Convert.ToInt32(pair.Value);
                    }
                }
            }
            this.ArticleSoldToShopCounts.Clear();
            if (dict.ContainsKey("articleSoldToShopCounts"))
            {
                foreach (KeyValuePair<string, object> pair in dict.GetValue<Dictionary<string, object>>("articleSoldToShopCounts"))
                {
                    Article article = Article.Load(pair.Key);
                    if (article)
                    {
                        this.ArticleSoldToShopCounts[article] = Convert.ToInt32(pair.Value);
                    }
                }
            }
            this.ClearedChapters.Clear();
            if (dict.ContainsKey("clearedChapters"))
            {
                this.ClearedChapters = new HashSet<ChapterType>(from a in dict.GetValue<List<object>>("clearedChapters") select (ChapterType) Enum.ToObject(typeof(ChapterType), a));
            }
            if (dict.ContainsKey("lastChapter"))
            {
                this.LastChapter = new ChapterType?(dict.GetValue<ChapterType>("lastChapter"));
            }
            // Saved play time becomes the base to which this session's elapsed time is added.
            this.PreviousPlayTime = dict.TryGetValue<string, float>("playTime", 0f);
            this.PlayLog.Deserialize(dict.TryGetValue<string, object>("playLog", null));
            this.ClearedCount = dict.TryGetValue<string, int>("clearedCount", 0);
            this.SavedCount = dict.TryGetValue<string, int>("savedCount", 0);
            this.FlagManager.Deserialize(dict.TryGetValue<string, Dictionary<string, object>>("flags", new Dictionary<string, object>()));
            this.BoughtStatusUpArticleCounts.Clear();
            foreach (KeyValuePair<string, object> pair in dict.TryGetValue<string, Dictionary<string, object>>("boughtStatusUpArticleCounts", new Dictionary<string, object>()))
            {
                StatusType type = (StatusType) Enum.ToObject(typeof(StatusType), Convert.ToInt32(pair.Key));
                this.BoughtStatusUpArticleCounts[type] = Convert.ToInt32(pair.Value);
            }
        }

        /// <summary>
        /// Counts stock plus copies equipped by party members. Ghosts outside the party are not
        /// counted.
        /// </summary>
        public int CountArticleWithEquipment(Article article)
        {
            int equippedCount = this.PartyGhosts.Sum<Ghost>(ghost => ghost.EquipArticles.Count<EquipableArticle>(equip => (equip == article)));
            return (equippedCount + this.ArticleCounts[article]);
        }

        /// <summary>
        /// Takes from stock first, then unequips copies from ghosts to cover the remainder.
        /// Example: stock 2 and count 5 leave stock 0, and 3 equipped copies are cleared.
        /// </summary>
        public void ReduceArticle(Article article, int count)
        {
            if (this.ArticleCounts[article] >= count)
            {
                this.ArticleCounts[article] -= count;
            }
            else
            {
                count -= this.ArticleCounts[article];
                this.ArticleCounts[article] = 0;
                foreach (Ghost ghost in this.PartyGhosts.Concat<Ghost>(this.Ghosts))
                {
                    // Clears one matching slot per pass, so a ghost holding several copies can
                    // give up more than one.
                    while (true)
                    {
                        int index = Array.IndexOf<Article>(ghost.EquipArticles, article);
                        if (index < 0)
                        {
                            break;
                        }
                        ghost.EquipArticles[index] = null;
                        count--;
                        if (count == 0)
                        {
                            break;
                        }
                    }
                    // Stops visiting further ghosts once the request is met.
                    if (count == 0)
                    {
                        break;
                    }
                }
            }
        }

        public float PlayTime
        {
            get
            {
                // Saved play time plus the real time since this instance was constructed.
                // Serialize writes this sum, so the total carries over across sessions.
                return ((Time.realtimeSinceStartup - this.initializedTime) + this.PreviousPlayTime);
            }
        }

        /// <summary>
        /// Every created ghost is added to the Ghosts list. Putting it in the party is a separate
        /// step.
        /// </summary>
        public Ghost CreateGhost(ShellType shell)
        {
            Shell spec = ShellTypeExpand.Load(shell);
            Ghost ghost = new Ghost(spec);
            this.Ghosts.Add(ghost);
            return ghost;
        }

        public void SetSummoner(Ghost ghost)
        {
            if (!this.PartyGhosts.Contains(ghost))
            {
                this.PartyGhosts.Add(ghost);
            }
            this.Summoner = ghost;
        }

        /// <summary>
        /// Adds the ghost to the party. It also takes the first empty battle slot if one exists,
        /// and otherwise stays out of the slots.
        /// </summary>
        public void AddSlave(Ghost ghost)
        {
            if (!this.PartyGhosts.Contains(ghost))
            {
                this.PartyGhosts.Add(ghost);
            }
            int index = Array.IndexOf<Ghost>(this.BattleSlaves, null);
            if (index >= 0)
            {
                this.BattleSlaves[index] = ghost;
            }
        }

        /// <summary>
        /// Takes the ghost out of the party, its equipment, the summoner role and its battle slot.
        /// The ghost remains in Ghosts.
        /// </summary>
        public void RemoveParty(Ghost ghost)
        {
            // The ghost leaves the party before its items are returned. As a result, its equipment
            // no longer counts toward Capacity when AddArticle puts each item back in stock.
            this.PartyGhosts.Remove(ghost);
            for (int i = 0; i < ghost.EquipArticles.Length; i++)
            {
                if (ghost.EquipArticles[i] != null)
                {
                    Article article = ghost.EquipArticles[i];
                    ghost.EquipArticles[i] = null;
                    this.AddArticle(article, 1);
                }
            }
            if (ghost == this.Summoner)
            {
                this.Summoner = null;
            }
            int index = Array.IndexOf<Ghost>(this.BattleSlaves, ghost);
            if (index >= 0)
            {
                this.BattleSlaves[index] = null;
            }
        }

        /// <summary>
        /// Removes the ghost from the party and then from Ghosts altogether.
        /// </summary>
        public void RemoveGhost(Ghost ghost)
        {
            this.RemoveParty(ghost);
            this.Ghosts.Remove(ghost);
            if (ghost == this.Summoner)
            {
                this.Summoner = null;
            }
        }

        public void CreateAlly(ShellType shell, int level)
        {
            this.Ally = this.CreateGhost(shell);
            this.Ally.SetInitialStatusAtParty(level, this.Ally.Shell.DefaultJob);
        }

        public void RemoveAlly()
        {
            this.Ally = null;
        }

        /// <summary>
        /// The summoner and any ghost placed in a battle slot cannot be removed.
        /// </summary>
        public bool IsRemovable(Ghost ghost)
        {
            if (ghost == this.Summoner)
            {
                return false;
            }
            return !this.BattleSlaves.Contains<Ghost>(ghost);
        }

        public int DefaultEnemyUnitRank
        {
            get
            {
                // Grows by 10 per clear. For example, 2 clears give a rank of 20.
                return (this.ClearedCount * 10);
            }
        }

        /// <summary>
        /// Prepares for another playthrough. It raises the clear count, resets chapter progress,
        /// flags and log, and empties the party while money, stock and Ghosts stay.
        /// </summary>
        public void MigrateNextGame()
        {
            this.ClearedCount++;
            this.ClearedChapters.Clear();
            this.WorstedCount = 0;
            // Iterates over a copy, because RemoveParty changes PartyGhosts, and changing a List
            // during foreach throws.
            foreach (Ghost ghost in this.PartyGhosts.ToList<Ghost>())
            {
                this.RemoveParty(ghost);
            }
            Instance.LastChapter = null;
            this.FlagManager.Clear();
            this.PlayLog.Clear();
            // From the second clear on, the log entry includes the clear count.
            if (this.ClearedCount > 1)
            {
                this.PlayLog.Append("ゲームクリア！ x " + this.ClearedCount);
            }
            else
            {
                this.PlayLog.Append("ゲームクリア！");
            }
            this.started = false;
        }

        public void IncreaseSavedCount()
        {
            this.SavedCount++;
        }

        /// <summary>
        /// Adds at most the room left under Capacity, counting stock and party equipment. Example:
        /// Capacity 10, 8 held and count 5 add 2.
        /// </summary>
        public void AddArticle(Article article, int count)
        {
            int heldCount = this.CountArticleWithEquipment(article);
            int room = article.Capacity - heldCount;
            this.ArticleCounts[article] = this.ArticleCounts[article] + Mathf.Min(room, count);
        }

        /// <summary>
        /// Shared current game. Each factory replaces it, and Destroy sets it to null.
        /// </summary>
        public static GameData Instance
        {
            get
            {
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Every ghost the player owns, including those outside the party. Id lookups during
        /// loading search this list.
        /// </summary>
        private List<Ghost> Ghosts { get; set; }

        public List<Ghost> PartyGhosts { get; private set; }

        public Ghost Summoner { get; private set; }

        public Ghost Ally { get; private set; }

        public Ghost[] BattleSlaves { get; private set; }

        public int Money { get; set; }

        public IntDictionary<Article> ArticleCounts { get; private set; }

        public IntDictionary<Article> ArticleSoldToShopCounts { get; private set; }

        public HashSet<ChapterType> ClearedChapters { get; private set; }

        public ChapterType? LastChapter { get; set; }

        public PlayLog PlayLog { get; private set; }

        public int WorstedCount { get; set; }

        public int ClearedCount { get; private set; }

        public int SavedCount { get; private set; }

        public FlagManager FlagManager { get; private set; }

        private float PreviousPlayTime { get; set; }

        public IntDictionary<StatusType> BoughtStatusUpArticleCounts { get; private set; }
    }
}

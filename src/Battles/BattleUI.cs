/*
 * Acts as the battle's UI front. It exposes the scene's windows and roots to other battle code,
 * forwards queue, focus and end-of-battle calls to the child windows, and spawns world texts, life
 * gauges and reward views from prefabs. World-space items go under the worldUI canvas, while
 * reward views are instantiated without a parent. SetDemo and the auto-mode label calls only
 * switch object activity, so the wrapped windows keep their state across them.
 */
namespace TORVAVIA.Battles
{
    using System;
    using UnityEngine;
    using TORVAVIA;
    using UnityEngine.UI;

    public class BattleUI : MonoBehaviour, IScriptPlatform
    {
        [SerializeField]
        UnitSummaryWindow unitSummaryWindow = null;

        [SerializeField]
        UnitQueueWindow unitQueueWindow = null;

        [SerializeField]
        SelectAbility selectAbilityWindow = null;

        [SerializeField]
        Over over = null;

        [SerializeField]
        Canvas systemUI = null;

        [SerializeField]
        Canvas worldUI = null;

        [SerializeField]
        GameObject unitTextPrefab = null;

        [SerializeField]
        GameObject lifeGaugePrefab = null;

        [SerializeField]
        GameObject autoModeLabel = null;

        [SerializeField]
        BattleFieldClickEvent battleFieldClickEvent = null;

        [SerializeField]
        RectTransform abilityCastNameWindowRoot = null;

        [SerializeField]
        TotalDamageView totalDamageView = null;

        [SerializeField]
        GuideWindow guideWindow;

        [SerializeField]
        TalkSystem talkSystem;

        [SerializeField]
        LetterBox letterBox;

        [SerializeField]
        GameObject rewardViewPrefab;

        [SerializeField]
        GameObject clearRewardViewPrefab;

        public BattleFieldClickEvent BattleFieldClickEvent
        {
            get
            {
                return battleFieldClickEvent;
            }
        }

        public RectTransform AbilityCastNameWindowRoot
        {
            get
            {
                return abilityCastNameWindowRoot;
            }
        }

        public TotalDamageView TotalDamageView
        {
            get
            {
                return totalDamageView;
            }
        }

        /// <summary>
        /// Hands the turn order to the queue window, which fills one slot per array entry, so the
        /// array should be no longer than UnitQueueCount.
        /// </summary>
        public void SetUnitQueue(Unit[] units)
        {
            unitQueueWindow.SetUnitQueue(units);
        }

        /// <summary>
        /// The number of queue slots in the scene, which bounds how many units SetUnitQueue can
        /// show.
        /// </summary>
        public int UnitQueueCount
        {
            get
            {
                return unitQueueWindow.UnitQueueCount;
            }
        }

        public void SetCurrentUnit(Unit unit)
        {
            unitQueueWindow.SetCurrentUnit(unit);
        }

        public UnitSummaryWindow UnitSummaryWindow
        {
            get { return unitSummaryWindow; }
        }

        public SelectAbility SelectAbilityWindow
        {
            get
            {
                return this.selectAbilityWindow;
            }
        }

        /// <summary>
        /// Ends the battle on screen through the over window, which receives the rewards along with
        /// the completion callback.
        /// </summary>
        public void Finish(bool succeeded, int rewardMoney, int rewardUnlockAbilityPoint, Article[] rewardArticles, Action<BattleResultType> completion)
        {
            this.over.Show(succeeded, rewardMoney, rewardUnlockAbilityPoint, rewardArticles, completion);
        }

        public GuideWindow GuideWindow
        {
            get
            {
                return this.guideWindow;
            }
        }

        public TalkSystem TalkSystem
        {
            get
            {
                return this.talkSystem;
            }
        }

        public LetterBox LetterBox
        {
            get
            {
                return this.letterBox;
            }
        }

        /// <summary>
        /// Spawns a floating text at a world position on the world canvas; the object is destroyed
        /// after one second, so the returned UnitText is only usable briefly.
        /// </summary>
        public UnitText CreateWorldText(Vector3 pos, string message, Color color, params string[] subMessages)
        {
            var obj = Instantiate(unitTextPrefab, worldUI.transform, false);
            obj.transform.position = pos;
            var text = obj.GetComponent<UnitText>();
            text.Set(message, color, subMessages);
            Destroy(obj, 1);
            return text;
        }

        /// <summary>
        /// Creates a life gauge at the unit's position; unlike world texts it is never destroyed
        /// here, so the caller owns its lifetime.
        /// </summary>
        public Gauge CreateGauge(GameObject unit)
        {
            var obj = Instantiate(lifeGaugePrefab, worldUI.transform, false);
            obj.transform.position = unit.transform.position;
            return obj.GetComponent<Gauge>();
        }

        /// <summary>
        /// In auto mode the reward view closes itself after one second; otherwise it waits for a
        /// click before running the callback. The ability point reward is always passed as zero
        /// here.
        /// </summary>
        public void CreateRewardView(IntDictionary<Unit> exps, IntDictionary<Unit> previousLevels, Unit[] units, int money, Article[] drops, bool auto, System.Action callback, string headerMessage = null, string footerMessage1 = null, string footerMessage2 = null)
        {
            var obj = Instantiate(rewardViewPrefab);
            var view = obj.GetComponent<RewardView>();
            view.Show(exps, previousLevels, units, money, 0, drops, auto ? (float?)1.0f : (float?)null, callback, headerMessage, footerMessage1, footerMessage2);
        }

        /// <summary>
        /// The clear reward view gets no per-unit experience data and no auto duration, so it lists
        /// only money, ability points and drops and closes on click.
        /// </summary>
        public void CreateClearRewardView(int money, int rewardUnlockAbilityPoint, Article[] drops, System.Action callback)
        {
            var obj = Instantiate(clearRewardViewPrefab);
            var view = obj.GetComponent<RewardView>();
            view.Show(null, null, null, money, rewardUnlockAbilityPoint, drops, null, callback);
        }

        /// <summary>
        /// Demo mode hides both the system canvas and the world canvas; turning it off shows them
        /// again.
        /// </summary>
        public void SetDemo(bool isDemo)
        {
            systemUI.gameObject.SetActive(!isDemo);
            worldUI.gameObject.SetActive(!isDemo);
        }

        public void ShowAutoModeLabel()
        {
            autoModeLabel.SetActive(true);
        }

        public void HideAutoModeLabel()
        {
            autoModeLabel.SetActive(false);
        }
    }
}

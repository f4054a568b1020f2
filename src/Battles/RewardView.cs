/*
 * Shows the end-of-battle rewards window: an upper text with per-unit experience and level
 * changes, and a lower text listing money, ability points, drops and footer lines. Show is called
 * once after instantiation; it opens the window with a short scale tween and then either closes
 * itself after a delay or waits for OnClicked, running the callback once on close.
 */
namespace TORVAVIA.Battles
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class RewardView : MonoBehaviour
    {
        [SerializeField]
        Text experience;

        [SerializeField]
        Text article;

        [SerializeField]
        AudioClip levelUpJingle;

        [SerializeField]
        Transform window;

        /// <summary>
        /// True while the view closes on a timer, in which case clicks are ignored.
        /// </summary>
        bool auto;

        System.Action Callback
        {
            get;
            set;
        }

        public void Show(IntDictionary<Unit> exps, IntDictionary<Unit> previousLevels, Unit[] units, int money, int rewardUnlockAbilityPoint, Article[] drops, float? autoDuration, System.Action callback, string headerMessage = null, string footerMessage1 = null, string footerMessage2 = null)
        {
            gameObject.SetActive(true);
            Tween.Scale(window.gameObject, 0.1f, true)
                .From(new Vector3(1, 0, 1));

            var levelUp = false;
            var expList = new List<string>();
            // When units is given, exps and previousLevels must hold an entry for each unit.
            // Example: a unit that gained 120 exp and went from level 4 to 5 gets its name, exp
            // 120 and the level-up marker with 4 → 5.
            if (units != null)
            {
                foreach (var unit in units)
                {
                    var s = Localization.Get(unit.Ghost.Name);

                    var exp = exps[unit];
                    s += "　exp : " + exp;
                    if (unit.Ghost.Level != previousLevels[unit])
                    {
                        s += "　レベルアップ！ " + previousLevels[unit] + " → " + unit.Ghost.Level;
                        levelUp = true;
                    }
                    expList.Add(s);
                }
            }
            // The header leads the top section and the footers close the bottom one.
            if (headerMessage != null) expList.Insert(0, headerMessage);
            var expText = string.Join(Environment.NewLine, expList.ToArray());
            // An empty upper text hides the experience label instead of leaving a blank area.
            if (string.IsNullOrEmpty(expText))
            {
                this.experience.enabled = false;
            }
            else
            {
                this.experience.text = expText;
            }

            // The jingle plays once even if several units leveled up.
            if (levelUp)
            {
                SoundManager.Instance.Play(levelUpJingle);
            }

            var articleList = new List<string>();
            // Money and ability points are listed only when positive, money with a G suffix; with
            // nothing to list, the article label is hidden.
            if (money > 0)
            {
                articleList.Add(money + "G");
            }
            if (rewardUnlockAbilityPoint > 0)
            {
                articleList.Add("AP : " + rewardUnlockAbilityPoint);
            }
            if (drops != null)
            {
                foreach (var d in drops)
                {
                    articleList.Add(Localization.Get(d.DisplayName));
                }
            }
            if (footerMessage1 != null) articleList.Add(footerMessage1);
            if (footerMessage2 != null) articleList.Add(footerMessage2);
            if (articleList.Count == 0)
            {
                this.article.enabled = false;
            }
            else
            {
                this.article.text = string.Join(Environment.NewLine, articleList.ToArray());
            }

            // In auto mode the view destroys itself and runs the callback after the delay,
            // ignoring clicks; otherwise the callback is stored for OnClicked.
            if (autoDuration != null)
            {
                auto = true;

                TaskManager.Instance.DelayOrder(
                    () =>
                    {
                        Destroy(gameObject);

                        if (callback != null)
                        {
                            callback();
                            callback = null;
                        }
                    }, autoDuration.Value);
            }
            else
            {
                auto = false;
                Callback = callback;
            }
        }

        /// <summary>
        /// Closes the window and runs the stored callback, which is cleared after the call so it
        /// never runs twice.
        /// </summary>
        public void OnClicked()
        {
            if (auto)
            {
                return;
            }

            Destroy(gameObject);

            if (Callback != null)
            {
                Callback();
                Callback = null;
            }
        }
    }
}

/*
 * Result screen for a finished battle. Show stores the outcome and rewards, activates the object
 * and plays the win or lose animation, with the win jingle on a win. The first click opens the
 * clear reward view when there is any reward. After that view closes, or straight away when there
 * is none, the screen fades out and passes the result to the completion callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;


namespace TORVAVIA.Battles
{
    using SpriteStudio;


    public class Over : MonoBehaviour
    {
        [SerializeField] Manager spriteStudioManager;
        [SerializeField] PrefabReferer winAnimationPrefab;
        [SerializeField] PrefabReferer loseAnimationPrefab;
        [SerializeField] Music winJingle;

        /// <summary>
        /// Guards OnClicked so only the first click proceeds.
        /// </summary>
        bool clicked = false;

        BattleResultType resultType;
        int rewardMoney;
        int rewardUnlockAbilityPoint;
        Article[] rewardArticles;

        Action<BattleResultType> Completion { get; set; }

        public void Show(bool succeeded, int rewardMoney, int rewardUnlockAbilityPoint, Article[] rewardArticles, Action<BattleResultType> completion)
        {
            this.Completion = completion;
            this.resultType = succeeded ? BattleResultType.Win : BattleResultType.Lose;
            this.rewardMoney = rewardMoney;
            this.rewardArticles = rewardArticles;
            this.rewardUnlockAbilityPoint = rewardUnlockAbilityPoint;
            this.gameObject.SetActive(true);
            this.StartCoroutine(this.ShowCoroutine(succeeded));
        }

        /// <summary>
        /// Each branch waits for its prefab to load before creating the SpriteStudio animation.
        /// </summary>
        IEnumerator ShowCoroutine(bool succeeded)
        {
            if (succeeded)
            {
                var loader = this.winAnimationPrefab.Load();
                yield return loader;
                var winAnimation = this.spriteStudioManager.Create(loader.Asset);
                winAnimation.Play();
                MusicManager.Instance.Play(this.winJingle);
            }
            else
            {
                var loader = this.loseAnimationPrefab.Load();
                yield return loader;
                var loseAnimation = this.spriteStudioManager.Create(loader.Asset);
                loseAnimation.Play();
                MusicManager.Instance.Play(null);
            }
        }

        public void OnClicked()
        {
            if (this.clicked) return;
            this.clicked = true;
            // && binds tighter than ||, so articles count only when the array is non-null and
            // non-empty.
            if (this.rewardMoney > 0 || this.rewardArticles != null && this.rewardArticles.Length > 0 || this.rewardUnlockAbilityPoint > 0)
            {
                Battle.Instance.ShowClearRewardView(this.rewardMoney, this.rewardUnlockAbilityPoint, this.rewardArticles, () =>
                {
                    Fade.Instance.FadeOut(() =>
                    {
                        // Completion runs only after the 0.5 second fade-out.
                        Completion(this.resultType);
                    }, 0.5f);
                });
            }
            else
            {
                Fade.Instance.FadeOut(() =>
                {
                    Completion(this.resultType);
                }, 0.5f);
            }
        }
    }
}

/*
 * Base class for the event behind a map symbol. It owns the symbol's chapter, reports cleared
 * state from the saved set of cleared chapters, and provides coroutine helpers that subclasses
 * chain together. StartBattle fades out, loads and runs a stage, waits for the result, counts
 * losses and reports back. ProcessDemos runs a list of scenes, and the shop helpers wait until
 * their views close. Clear records the chapter and logs the symbol's title.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TORVAVIA.Adventures;
using TORVAVIA.Battles;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORVAVIA.SelectStages
{
    [DisallowMultipleComponent]
    public abstract class SymbolScript : GameScript
    {
        [SerializeField]
        private ChapterType chapterType;

        public ChapterType ChapterType
        {
            get
            {
                return chapterType;
            }
        }

        private Symbol symbol;

        protected Symbol Symbol
        {
            get
            {
                return symbol ?? (symbol = GetComponent<Symbol>());
            }
        }

        /// <summary>
        /// With fadeIn set, the result is held back until a fade-in completes; isSimulate and
        /// enemyLevelOffset pass straight to BattleUtil.
        /// </summary>
        protected IEnumerator StartBattle(PrefabReferer stagePrefab, Action<BattleResultType, Context> callback, bool fadeIn = false, bool isSimulate = false, int enemyLevelOffset = 0)
        {
            // Nullable, so the wait below can tell no result yet apart from any real result.
            BattleResultType? result = null;
            Context context = null;
            Fade.Instance.FadeOut(0.5f);
            var loader = stagePrefab.Load();
            yield return loader;
            yield return BattleUtil.StartBattleCoroutine(
                gameObject,
                loader.Asset,
                isSimulate,
                enemyLevelOffset,
                (resultType, battleContext) =>
                {
                    // The end-of-battle callback closes the talk window and letterbox and stores
                    // the context before the result is published.
                    HideTalkSystem();
                    HideLetterBoxAtOnce();
                    context = battleContext;
                    if (fadeIn)
                    {
                        Fade.Instance.FadeIn(() =>
                        {
                            result = resultType;
                        });
                    }
                    else
                    {
                        result = resultType;
                    }
                });
            // Polls each frame, so if the battle never reports a result, this coroutine never
            // ends.
            while (result == null)
            {
                yield return null;
            }

            if (result == BattleResultType.Lose)
            {
                // Each loss that passes through here raises the count that LoseCountGreaterThan
                // reads.
                GameData.Instance.WorstedCount++;
            }

            if (callback != null)
            {
                // result.Value cannot be null here, because the loop above only exits once result
                // is set.
                callback(result.Value, context);
            }
        }

        protected IEnumerator ShowShopView(IEnumerable<Article> articles)
        {
            var processing = true;
            // The view's close callback clears the flag that the loop below polls.
            SelectStage.Instance.CreateShopView().Show(articles, () =>
            {
                processing = false;
            });

            while (processing)
            {
                yield return null;
            }
        }

        protected IEnumerator ShowTradeInView()
        {
            var processing = true;
            SelectStage.Instance.CreateTradeInView().Show(() =>
            {
                processing = false;
            });

            while (processing)
            {
                yield return null;
            }
        }

        protected void Clear()
        {
            // Reading Symbol here runs the lazy lookup, which fills the symbol field used by the
            // two lines below.
            GameData.Instance.ClearedChapters.Add(Symbol.ChapterType);
            if (!string.IsNullOrEmpty(symbol.Title))
            {
                // A null or empty title adds nothing to the play log; otherwise the localized
                // title is appended.
                GameData.Instance.PlayLog.Append(Localization.Get(symbol.Title));
            }
        }

        protected void ShowImage(Sprite sprite)
        {
            SelectStage.Instance.EventImage = sprite;
        }

        public bool IsCleared
        {
            get
            {
                // Cleared means the chapter is in the saved set, so symbols that share a chapter
                // clear together.
                return GameData.Instance.ClearedChapters.Contains(ChapterType);
            }
        }

        /// <summary>
        /// Runs the prefabs in array order and fades out before each load. A prefab with an
        /// AdventureScript runs as an adventure; any other runs as a battle. An empty array does
        /// nothing.
        /// </summary>
        protected IEnumerator ProcessDemos(PrefabReferer[] prefabs)
        {
            foreach (var prefab in prefabs)
            {
                Fade.Instance.FadeOut(0.5f);
                var loader = prefab.Load();
                yield return loader;
                if (loader.Asset.GetComponent<AdventureScript>())
                {
                    yield return AdventureUtil.StartCoroutine(gameObject, loader.Asset);
                }
                else
                {
                    yield return BattleUtil.StartBattleCoroutine(gameObject, loader.Asset);
                }
            }
        }
    }
}

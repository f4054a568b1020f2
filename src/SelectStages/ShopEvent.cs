/*
 * Runs the shop. The chapter is cleared on entry, the music starts, and a saved flag picks either
 * the first-visit introduction or a short greeting. The code then waits until every stock item has
 * loaded and loops a buy, sell or leave menu. That menu opens the shop view or the trade-in view
 * until the player cancels or leaves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TORVAVIA.SelectStages;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class ShopEvent : SymbolScript
    {
        [SerializeField]
        private Music bgm;

        protected override IEnumerator ProcessCoroutine()
        {
            // Clearing happens before anything else, so the visit counts even if the player leaves
            // at once.
            Clear();
            MusicManager.Instance.Play(bgm);
            var dragonBlood = Article.LoadAsync("竜の血");
            yield return dragonBlood;

            ShowLetterBox();
            // The flag is set only after the whole introduction, so later visits get the single
            // short greeting instead.
            if (!GameData.Instance.FlagManager.FirstShopIsDone)
            {
                yield return Talk(1, TalkerType.宿屋_驚き, Localization.Get("Script.Shop.0"));
                yield return Talk(0, TalkerType.主人公, Localization.Get("Script.Shop.1"));
                yield return Talk(1, TalkerType.宿屋_驚き, Localization.Get("Script.Shop.2"));
                yield return Talk(0, TalkerType.主人公_驚き, Localization.Get("Script.Shop.3"));
                yield return Talk(1, TalkerType.宿屋_驚き, Localization.Get("Script.Shop.4"));
                yield return Talk(0, TalkerType.主人公_やれやれ, Localization.Get("Script.Shop.5"));
                yield return Talk(0, TalkerType.主人公, Localization.Get("Script.Shop.6"));
                yield return Talk(1, TalkerType.宿屋, Localization.Get("Script.Shop.7"));
                yield return Talk(0, TalkerType.主人公, Localization.Get("Script.Shop.8"));
                yield return Talk(1, TalkerType.宿屋, Localization.Get("Script.Shop.9"));
                yield return Talk(1, TalkerType.宿屋_笑顔, Localization.Get("Script.Shop.10"));
                GameData.Instance.FlagManager.FirstShopIsDone = true;
            }
            else
            {
                yield return Talk(1, TalkerType.宿屋_笑顔, Localization.Get("Script.Shop.1.0"));
            }

            // Each read of GenerateArticles starts new loads, so it is read once here and the list
            // is kept.
            var articles = GenerateArticles;
            // Waits frame by frame until every loader has an Asset, because the Unity truth test
            // treats a missing asset as false.
            while (articles.Any(a => !a.Asset))
            {
                yield return null;
            }

            while (true)
            {
                // Both values are reset on every pass, so a choice from the previous menu cannot
                // carry into this one.
                int tradeType = 0;
                bool canceled = false;
                var dialog = UIResource.Instance.CreateSelectDialog(null, new List<string>
                {
                    Localization.Get("Shop.BuyButton"),
                    Localization.Get("Shop.SellButton"),
                    Localization.Get("Shop.EscapeButton"),
                }, v => tradeType = v, () => { canceled = true; });
                // Waits until the dialog object is destroyed, which the Unity truth test reports
                // as false.
                while (dialog)
                {
                    yield return null;
                }

                // Cancelling leaves the loop the same way as the third button does.
                if (canceled)
                {
                    break;
                }

                // Indexes follow the button list: 0 is buy, 1 is sell, and any other value leaves.
                if (tradeType == 0)
                {
                    // Stock is shown sorted by sortingOrder, built from the assets confirmed as
                    // loaded above.
                    yield return ShowShopView(articles.Select(a => a.Asset).OrderBy(a => a.sortingOrder));
                }
                else if (tradeType == 1)
                {
                    // With nothing owned, the trade-in view is skipped and a line is spoken
                    // instead.
                    if (GameData.Instance.ArticleCounts.Count == 0)
                    {
                        yield return Talk(1, TalkerType.宿屋, Localization.Get("Shop.NoItem"));
                    }
                    else
                    {
                        yield return ShowTradeInView();
                    }
                }
                else
                {
                    break;
                }
            }

            // Both exits from the loop reach here and close the talk window that the greeting or
            // the no-item line opened.
            HideTalkSystem();
            HideLetterBox();
        }

        /// <summary>
        /// Builds a new list of 21 loaders on every read, 7 in the first group and 14 in the
        /// second. The buy path re-sorts the items by sortingOrder, so the order of this list is
        /// not what the player sees.
        /// </summary>
        public List<ArticleLoader> GenerateArticles
        {
            get
            {
                var articles = new List<ArticleLoader>();
                articles.AddRange(new ArticleLoader[]
                {
                    Article.LoadAsync("薬草"),
                    Article.LoadAsync("蘇生薬"),
                    Article.LoadAsync("炎の魔法書"),
                    Article.LoadAsync("蘇生の魔法書"),
                    Article.LoadAsync("帽子"),
                    Article.LoadAsync("毒除けの護符"),
                    Article.LoadAsync("カナリアの涙"),
                });
                articles.AddRange(new ArticleLoader[]
                {
                    Article.LoadAsync("万能薬"),
                    Article.LoadAsync("アイアンソード"),
                    Article.LoadAsync("アイアンスピア"),
                    Article.LoadAsync("道士の杖"),
                    Article.LoadAsync("狩人の弓"),
                    Article.LoadAsync("アイアンアーマー"),
                    Article.LoadAsync("革鎧"),
                    Article.LoadAsync("道士のローブ"),
                    Article.LoadAsync("アイアンシールド"),
                    Article.LoadAsync("革手袋"),
                    Article.LoadAsync("木靴"),
                    Article.LoadAsync("氷結の護符"),
                    Article.LoadAsync("沈黙の護符"),
                    Article.LoadAsync("マント"),
                });
                return articles;
            }
        }
    }
}

/*
 * Runs the shop screen. Show builds one ShopItem per distinct article and slides the list in from
 * the left. A click on an affordable item below capacity opens a ShopDialog, and a successful
 * purchase refreshes every row. Hovering shows the article window, and for equipable articles it
 * also lists which party members can use them. Cancel runs the caller's callback once and destroys
 * the view, but only after the slide-in has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages {
    public class ShopView : MonoBehaviour {
        [SerializeField] ScrollRect scrollRect = null;
        [SerializeField] GameObject shopItemPrefab = null;
        [SerializeField] ArticleWindow articleWindow = null;
        [SerializeField] GameObject shopDialogPrefab = null;
        [SerializeField] GameObject gameStatusViewPrefab = null;
        Action Callback { get; set; }

        void Start() {
            var obj = Instantiate(gameStatusViewPrefab, transform);
            // Sibling index 0 places the status view first among the children, so the other
            // children draw over it.
            obj.transform.SetSiblingIndex(0);
        }

        void OnClicked(Article article) {
            if (GameData.Instance.Money < article.Price) {
                return;
            }
            var totalCount = GameData.Instance.CountArticleWithEquipment(article);
            if (totalCount >= article.Capacity) {
                UIResource.Instance.CreateOkDialog(
                    Localization.Get("Shop.CapacityWarning"),
                    Localization.Get("Shop.CapacityWarningOk"));
                return;
            }
            var dialog = Instantiate(shopDialogPrefab).GetComponent<ShopDialog>();
            dialog.Show(article, () => {
                // Money has changed, so every row is refreshed, not just the bought one, to update
                // counts and affordability.
                foreach (Transform child in scrollRect.content) {
                    child.GetComponent<ShopItem>().Refresh();
                }
            });
        }

        void OnHovered(Article article) {
            string text = null;
            var equip = article as EquipableArticle;
            if (equip) {
                // The summoner is placed before the battle slaves. Null entries are skipped by the
                // filter below.
                var ghosts = new List<Ghost> { GameData.Instance.Summoner }.Concat(GameData.Instance.BattleSlaves);
                var list = ghosts
                    .Where(a => a != null && equip.IsUser(a.Shell))
                    .Select(a => Localization.Get(a.Name))
                    .ToArray();

                if (list.Length == 0) {
                    text = "装備可能: なし";
                } else {
                    text = "装備可能: " + string.Join(", ", list);
                }
            }
            articleWindow.Set(article, text);
        }

        public void Show(IEnumerable<Article> articles, Action callback) {
            Callback = callback;

            // The resting x is saved on the first Show only, so later calls slide from that
            // position and not from wherever the list was left.
            if (!initialPositionX.HasValue) {
                initialPositionX = scrollRect.transform.localPosition.x;
            }
            // The list slides from 512 units left of its resting x back to it over 0.3 seconds.
            // OnCanceled checks this tween.
            opening = Tween.Move(scrollRect.gameObject, 0.3f).Local().FromX(initialPositionX.Value - 512f).ToX(initialPositionX.Value);
            // Distinct keeps an article listed twice from producing duplicate rows.
            foreach (var a in articles.Distinct()) {
                var obj = Instantiate(shopItemPrefab, scrollRect.content, false);
                var item = obj.GetComponent<ShopItem>();
                item.Set(a, OnClicked, OnHovered);
            }
            articleWindow.gameObject.SetActive(false);
        }
        float? initialPositionX;
        Tweens.Move opening;
        public void OnCanceled() {
            // Cancel is ignored until the slide-in finishes. It also needs Show to have run, since
            // that is where opening is set.
            if (!opening.Finished) {
                return;
            }
            // Clearing the callback after calling it means it runs at most once.
            if (Callback != null) {
                Callback();
                Callback = null;
            }
            Destroy(gameObject);
        }
    }
}

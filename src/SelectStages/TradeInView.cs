/*
 * Sell screen. Show slides the list in and builds one TradeInItem for each article in
 * ArticleCounts. Each click sells one copy at once and adds it to a tally for this session.
 * Cancelling with nothing sold closes right away. Otherwise a confirm dialog shows the total: yes
 * closes the view, and no reverses every tallied sale and keeps the view open. The callback given
 * to Show runs once when the view closes.
 */
using System;
using System.Linq;
using TORVAVIA.SelectStages;
using TORVAVIA.Tweens;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class TradeInView : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.ScrollRect scrollRect;

        [SerializeField]
        private GameObject tradeInItemPrefab;

        [SerializeField]
        private ArticleWindow articleWindow;

        [SerializeField]
        private GameObject gameStatusWindowPrefab;

        /// <summary>
        /// Recorded on the first Show, so later calls slide back to the same resting x.
        /// </summary>
        private float? initialPositionX;
        private Move opening;
        /// <summary>
        /// Copies sold since the view opened or since the last undo, used for the confirm total and
        /// for the reversal.
        /// </summary>
        private IntDictionary<Article> tradedArticles = new IntDictionary<Article>();

        private System.Action Callback
        {
            get;
            set;
        }

        void Start()
        {
            var gameStatusWindow = Instantiate(gameStatusWindowPrefab, transform);
            // Sibling index 0 makes the status window the first child, so it is drawn behind the
            // list.
            gameStatusWindow.transform.SetSiblingIndex(0);
        }

        public void Show(Action callback)
        {
            Callback = callback;
            if (initialPositionX == null)
            {
                initialPositionX = scrollRect.transform.localPosition.x;
            }

            // The list slides in over 0.3 seconds, starting 512 units left of its resting x.
            opening = Tween.Move(scrollRect.gameObject, 0.3f, true)
                .Local(true)
                .FromX(initialPositionX.Value - 512f)
                .ToX(initialPositionX.Value);
            // Only articles that have an entry in ArticleCounts are listed, sorted by
            // sortingOrder.
            var articles = GameData.Instance.ArticleCounts.Keys.OrderBy(a => a.sortingOrder);
            foreach (var article in articles)
            {
                var itemGo = Instantiate(tradeInItemPrefab, scrollRect.content, false);
                var item = itemGo.GetComponent<TradeInItem>();
                item.Set(article, OnClicked, OnHovered);
            }
            // The detail window stays hidden until the first hover fills it.
            articleWindow.gameObject.SetActive(false);
        }

        void OnClicked(Article article)
        {
            // A zero count stops the sale here, even if a click reaches this handler.
            if (GameData.Instance.ArticleCounts[article] == 0)
            {
                return;
            }

            // A sale applies at once to money, the loose count, the lifetime sold count and the
            // session tally. For example, selling two copies at 30G adds 60G and leaves the tally
            // at 2.
            GameData.Instance.Money += article.SellToShopPrice;
            GameData.Instance.ArticleCounts[article]--;
            GameData.Instance.ArticleSoldToShopCounts[article]++;
            tradedArticles[article]++;
            // Every row is refreshed, not just the clicked one.
            foreach (Transform child in scrollRect.content)
            {
                child.GetComponent<TradeInItem>().Refresh();
            }
        }

        void OnHovered(Article article)
        {
            articleWindow.Set(article, null);
        }

        public void OnCanceled()
        {
            // Cancel is ignored while the slide-in is still running.
            if (!opening.Finished)
            {
                return;
            }

            if (tradedArticles.Count == 0)
            {
                if (Callback != null)
                {
                    Callback();
                    // Cleared after use, so the callback runs at most once.
                    Callback = null;
                }

                Destroy(gameObject);
                return;
            }

            // The total is each price times its tallied copies, summed. For example, 2 × 30G plus
            // 1 × 50G gives 110G.
            int tradedPrice = tradedArticles.Sum(a => a.Key.SellToShopPrice * a.Value);
            UIResource.Instance.CreateConfirmDialog(Localization.Get("Shop.SellView.Confirm", "{price}", tradedPrice + "G"), Localization.Get("Shop.SellView.ConfirmYes"), Localization.Get("Shop.SellView.ConfirmNo"), () =>
            {
                if (Callback != null)
                {
                    Callback();
                    Callback = null;
                }

                Destroy(gameObject);
            }, () =>
            {
                // Choosing no restores counts, sold counts and money from the tally, then empties
                // it, so the view stays open with the state from before the session.
                GameData.Instance.ArticleCounts.Add(tradedArticles);
                GameData.Instance.ArticleSoldToShopCounts.Sub(tradedArticles);
                GameData.Instance.Money -= tradedPrice;
                tradedArticles.Clear();
                foreach (Transform child in scrollRect.content)
                {
                    child.GetComponent<TradeInItem>().Refresh();
                }
            });
        }
    }
}

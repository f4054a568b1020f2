/*
 * One row of the trade-in list. Set binds an article, shows its name and icon, and stores the
 * click and hover handlers, then calls Refresh. Refresh shows the owned count and sell price and
 * decides whether the row can be clicked. The view calls Refresh on every row after each sale or
 * undo, so the counts are always read fresh from the saved data.
 */
using System;
using TORVAVIA.SelectStages;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages
{
    [RequireComponent(typeof(Button), typeof(LongPress))]
    public class TradeInItem : MonoBehaviour, IPointerEnterHandler
    {
        [SerializeField]
        private Text text;

        [SerializeField]
        private Text priceLabel;

        [SerializeField]
        private Text playersArticleCountLabel;

        [SerializeField]
        private Image icon;

        private Button button;
        private Button Button
        {
            get
            {
                return button ?? (button = GetComponent<Button>());
            }
        }

        private LongPress longPress;
        private LongPress LongPress
        {
            get
            {
                return longPress ?? (longPress = GetComponent<LongPress>());
            }
        }

        public Article Article
        {
            get;
            private set;
        }
        private Action<Article> onClicked;
        private Action<Article> onPointerEntered;

        public void Set(Article article, Action<Article> onClicked, Action<Article> onPointerEntered)
        {
            Article = article;
            text.text = Localization.Get(article.DisplayName);
            icon.sprite = article.Icon;
            // Without an icon the image is disabled rather than shown empty; with one, it is
            // resized to the sprite's own size.
            if (article.Icon)
            {
                icon.SetNativeSize();
            }
            else
            {
                icon.enabled = false;
            }
            // The listener goes through OnClicked so that the handler receives this row's Article.
            Button.onClick.AddListener(OnClicked);
            this.onClicked = onClicked;
            this.onPointerEntered = onPointerEntered;
            Refresh();
        }

        void OnClicked()
        {
            onClicked(Article);
        }

        public void Refresh()
        {
            int count = GameData.Instance.ArticleCounts[Article];
            // Equipment shows loose copies plus equipped ones. For example, 2 loose out of 5 in
            // total gives "2+3".
            if (Article is EquipableArticle)
            {
                int totalCount = GameData.Instance.CountArticleWithEquipment(Article);
                // Equipped copies are the total including equipment minus the loose count read
                // from ArticleCounts.
                int equippedCount = totalCount - count;
                playersArticleCountLabel.text = count + "+" + equippedCount;
            }
            else
            {
                playersArticleCountLabel.text = count.ToString();
            }

            // The row is clickable only if the shop buys the article and at least one loose copy
            // remains, so equipped copies cannot be sold here.
            bool enabled = Article.SellableToShop && count > 0;
            // This uses the field, which Set filled through the Button property before calling
            // Refresh, so Refresh depends on Set having run first.
            button.interactable = enabled;
            // The price is hidden for articles the shop won't buy, but its text is still written.
            priceLabel.enabled = Article.SellableToShop;
            priceLabel.text = Article.SellToShopPrice + "G";
            // One shared color greys out the name, price and count together when the row cannot be
            // sold.
            var color = enabled ? ColorTheme.TextColor : ColorTheme.InactiveTextColor;
            priceLabel.color = color;
            text.color = color;
            playersArticleCountLabel.color = color;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Only the hover handler is null-checked; OnClicked calls onClicked without a check.
            if (onPointerEntered != null)
            {
                onPointerEntered(Article);
            }
        }
    }
}

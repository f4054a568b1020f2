/*
 * Fills one shop row for an article with its name, icon, owned count and price. The row forwards
 * clicks and hovers to the actions given in Set. Refresh recomputes counts, the price label and
 * whether the row can be clicked from current game data. ShopView calls Refresh again on every row
 * after a purchase.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages {
    [RequireComponent(typeof(Button))]
    public class ShopItem : MonoBehaviour, IPointerEnterHandler {
        [SerializeField] Text text = null;
        [SerializeField] Text priceLabel = null;
        [SerializeField] Text playersArticleCountLabel = null;
        [SerializeField] Image icon = null;
        public Article Article { get; private set; }
        Button button;
        Button Button { get { return button = button ?? GetComponent<Button>(); } }
        Action<Article> onClicked;
        Action<Article> onPointerEntered;
        public void Set(Article article, Action<Article> onClicked, Action<Article> onPointerEntered) {
            Article = article;
            text.text = Localization.Get(article.DisplayName);
            icon.sprite = article.Icon;
            // An article without an icon disables the image instead of showing an empty sprite.
            if (article.Icon) {
                icon.SetNativeSize();
            } else {
                icon.enabled = false;
            }
            Button.onClick.AddListener(OnClicked);

            this.onClicked = onClicked;
            this.onPointerEntered = onPointerEntered;
            Refresh();
        }
        void OnClicked() {
            onClicked(Article);
        }
        public void Refresh() {
            var count = GameData.Instance.ArticleCounts[Article];
            var totalCount = GameData.Instance.CountArticleWithEquipment(Article);
            if (Article is EquipableArticle) {
                // Equipable articles show stock plus equipped. For example, 2 in stock with 3 in
                // total gives "2+1".
                var equippedCount = totalCount - count;
                playersArticleCountLabel.text = count + "+" + equippedCount;
            } else {
                playersArticleCountLabel.text = "" + count;
            }
            // At capacity, the fixed label replaces the price. The row stays clickable if money
            // allows, and ShopView.OnClicked then rejects it with a capacity warning.
            if (totalCount >= Article.Capacity) {
                priceLabel.text = "所持上限";
            } else {
                priceLabel.text = Article.Price + "G";
            }

            // Affordability depends only on money against the unit price. Rows that cannot be
            // bought are greyed in all three labels.
            var canBuy = GameData.Instance.Money >= Article.Price;
            button.interactable = canBuy;
            var color = canBuy ? ColorTheme.TextColor : ColorTheme.InactiveTextColor;
            priceLabel.color = color;
            text.color = color;
            playersArticleCountLabel.color = color;
        }


        public void OnPointerEnter(PointerEventData eventData) {
            if (onPointerEntered != null) {
                onPointerEntered(Article);
            }
        }
    }
}

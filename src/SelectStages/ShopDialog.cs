/*
 * Handles a quantity purchase dialog for one article: a slider picks the amount, and a label shows
 * stock, equipped count, quantity and total price. Show sets the slider range and calls Refresh.
 * Slider changes refresh the label. Submit takes the money, adds the articles, destroys the dialog
 * and then calls the stored callback.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages {
    public class ShopDialog : MonoBehaviour {
        [SerializeField] Text label = null;
        [SerializeField] Slider slider = null;
        [SerializeField] Button submitButton = null;
        Article article;
        Action onSubmittedCallback;
        public void Show(Article article, Action callback) {
            this.article = article;
            onSubmittedCallback = callback;

            slider.wholeNumbers = true;
            slider.minValue = 0f;
            // The quantity is capped by the lowest of three limits: 10, the remaining capacity,
            // and what the money can buy. For example, with Capacity 5, 3 already owned or
            // equipped, Money 250 and Price 100, the result is min(10, 2, 2) = 2.
            slider.maxValue = Mathf.Min(10, article.Capacity - GameData.Instance.CountArticleWithEquipment(article), Mathf.FloorToInt(GameData.Instance.Money / article.Price));
            slider.value = 1f;

            Refresh();
        }

        void Refresh() {
            var value = Mathf.FloorToInt(slider.value);
            var price = article.Price * value;

            var totalCount = GameData.Instance.CountArticleWithEquipment(article);
            // totalCount counts owned plus equipped. Subtracting the stock count leaves equippedCount
            // as equipped only, so totalCount - equippedCount is the stock count.
            var equippedCount = totalCount - GameData.Instance.ArticleCounts[article];

            var sb = new StringBuilder();
            sb.Append(Localization.Get(article.DisplayName)).AppendLine("を購入します");
            sb.Append("所持数 : ").Append(totalCount - equippedCount);
            if (equippedCount > 0) {
                sb.Append(Environment.NewLine).Append("装備数 : ").Append(equippedCount);
            }
            sb.Append(Environment.NewLine).Append("購入数 : ").Append(value)
              .Append(Environment.NewLine).Append(price).Append("G");
            label.text = sb.ToString();
            // Submit is enabled only for a quantity of at least 1.
            submitButton.interactable = value > 0;
        }
        public void OnSubmitted() {
            if (slider.value == 0f) {
                return;
            }
            var count = Mathf.FloorToInt(slider.value);
            var price = count * article.Price;
            // Money is checked again at submit. If it falls short, the purchase is abandoned and
            // the dialog stays open.
            if (price > GameData.Instance.Money) {
                return;
            }

            GameData.Instance.Money -= price;
            GameData.Instance.AddArticle(article, count);

            article.OnBought();
            Destroy(gameObject);
            onSubmittedCallback();
        }
        public void OnCanceled() {
            Destroy(gameObject);
        }
        public void OnSliderValueChanged() {
            Refresh();
        }
    }
}

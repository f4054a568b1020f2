/*
 * Shows one row of the article list with a name, quantity and icon, and forwards clicks to a
 * callback along with its article. Pointer enter and exit are reported to the parent ArticleList,
 * so the detail window follows the pointer. The list, button and long-press components are looked
 * up on first use and cached.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages
{
	[RequireComponent(typeof(Button), typeof(LongPress))]
	public class ArticleListItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField]
		private Text articleName = default;
		[SerializeField]
		private Text quantity = default;
		[SerializeField]
		private Image icon = default;

		private ArticleList articleList = default;
		private ArticleList ArticleList => this.articleList ?? (this.articleList = this.GetComponentInParent<ArticleList>());
		private Button button = default;
		private Button Button => this.button ?? (this.button = this.GetComponent<Button>());
		private LongPress longPress = default;
		private LongPress LongPress => this.longPress ?? (this.longPress = this.GetComponent<LongPress>());
		private Article Article { get; set; }
		private Action<Article> callback = default;

		private void Start()
		{
			// The listener is added once in Start, while the callback it invokes can be replaced
			// at any time by SetCallback.
			this.Button.onClick.AddListener(this.OnClicked);
		}

		public void Set(string articleName, string quantity)
		{
			// Text-only rows carry no article, so clicking passes null and hovering clears the
			// detail window.
			this.Article = null;
			this.articleName.text = articleName;
			this.quantity.text = quantity;
			this.icon.enabled = false;
		}

		public void Set(Article article, string quantity)
		{
			this.Article = article;
			this.articleName.text = Localization.Get(article.DisplayName);
			this.quantity.text = quantity;
			this.icon.sprite = article.Icon;
			// With an icon sprite the image is sized to it; without one the image is disabled.
			if (this.icon.sprite)
			{
				this.icon.SetNativeSize();
			}
			else
			{
				this.icon.enabled = false;
			}
		}

		public void SetCallback(Action<Article> callback)
		{
			this.callback = callback;
			// A null callback disables both the button and the long press, while a non-null one
			// leaves their current enabled state as it is.
			if (callback == null)
			{
				this.Button.interactable = false;
				this.LongPress.enabled = false;
			}
		}

		public void OnClicked()
		{
			if (this.callback != null)
			{
				this.callback(this.Article);
			}
		}

		public void OnPointerEnter(PointerEventData ped)
		{
			this.ArticleList.ShowArticleWindow(this.Article);
		}

		public void OnPointerExit(PointerEventData ped)
		{
			this.ArticleList.ShowArticleWindow(null);
		}
	}
}

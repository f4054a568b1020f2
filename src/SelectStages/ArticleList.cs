/*
 * Lists owned articles of a requested type as spawned rows, sorted by sortingOrder, and skips
 * articles with a count of zero or less or that fail the optional condition. When a removal target
 * is given, two rows come first: a disabled row showing that article and a remove row that passes
 * null to the callback. If no article matches, a disabled empty row is added. The type, callback,
 * target and condition are stored so that Refresh can clear and rebuild the same list.
 */
using System;
using System.Linq;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
	public class ArticleList : MonoBehaviour
	{
		[SerializeField]
		private RectTransform articleListContentsRoot = default;
		[SerializeField]
		private GameObject articleListItemPrefab = default;
		[SerializeField]
		private ArticleWindow articleWindow = default;

		private Type type = default;
		private Action<Article> callback = default;
		private Func<Article, bool> condition = default;
		private Article removeTargetArticle = default;

		public void OnCanceled()
		{
			this.gameObject.SetActive(false);
		}

		public void Refresh()
		{
			// OnDisable is called directly to destroy the old rows and clear the article window
			// before the list is rebuilt.
			this.OnDisable();
			this.Show(this.type, this.callback, this.removeTargetArticle, this.condition);
		}

		public void Show<T>(Action<T> submittedCallback, T removeTargetArticle = null, Func<T, bool> condition = null) where T : Article
		{
			// Wraps the typed callback and condition for the Type-based overload; a null condition
			// stays null, so no filtering happens.
			this.Show(typeof(T), a => submittedCallback(a as T), removeTargetArticle, condition == null ? (Func<Article, bool>)null : a => condition(a as T));
		}

		private void Show(Type type, Action<Article> submittedCallback, Article removeTargetArticle, Func<Article, bool> condition)
		{
			this.removeTargetArticle = removeTargetArticle;
			this.type = type;
			this.callback = submittedCallback;
			this.condition = condition;
			// Uses Unity's object truth test, so a destroyed article counts as absent.
			if (removeTargetArticle)
			{
				var obj = Instantiate(this.articleListItemPrefab, this.articleListContentsRoot, false);
				var item = obj.GetComponent<ArticleListItem>();
				item.Set(removeTargetArticle, null);
				item.SetCallback(null);

				var removeObj = Instantiate(this.articleListItemPrefab, this.articleListContentsRoot, false);
				var removeItem = removeObj.GetComponent<ArticleListItem>();
				removeItem.Set(Localization.Get("SelectStage.Menu.EquipArticle.Remove"), null);
				// The string overload of Set leaves this row's Article null, so clicking it hands
				// null to the callback.
				removeItem.SetCallback(submittedCallback);
			}
			var articles = GameData.Instance.ArticleCounts.Keys.OrderBy(a => a.sortingOrder);
			var empty = true;
			foreach (var article in articles)
			{
				// IsInstanceOfType also accepts subclasses of the requested type.
				if (!type.IsInstanceOfType(article))
					continue;
				if (GameData.Instance.ArticleCounts[article] <= 0)
					continue;
				if (condition != null && !condition(article))
					continue;
				var obj = Instantiate(this.articleListItemPrefab, this.articleListContentsRoot, false);
				var item = obj.GetComponent<ArticleListItem>();
				item.Set(article, GameData.Instance.ArticleCounts[article].ToString());
				item.SetCallback(submittedCallback);
				empty = false;
			}
			// The remove rows do not clear empty, so with a removal target and no matching
			// articles, both the remove rows and the empty row appear.
			if (empty)
			{
				var obj = Instantiate(this.articleListItemPrefab, this.articleListContentsRoot, false);
				var item = obj.GetComponent<ArticleListItem>();
				item.Set(Localization.Get("SelectStage.Menu.EquipArticle.Empty"), null);
				item.SetCallback(null);
			}
			this.articleWindow.Set(null, null);
			this.gameObject.SetActive(true);
		}

		private void OnDisable()
		{
			// Unity's Destroy takes effect at the end of the frame, so during Refresh the old rows
			// still exist for that frame.
			foreach (RectTransform child in this.articleListContentsRoot)
			{
				Destroy(child.gameObject);
			}
			this.articleWindow.Set(null, null);
		}

		public void ShowArticleWindow(Article article)
		{
			this.articleWindow.Set(article, null);
		}
	}
}

/*
 * Shows a text panel for one article: passing null hides it, and passing a different article
 * rebuilds the text from its localized name, an optional extra line and its description.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	public class ArticleWindow : MonoBehaviour
	{
		[SerializeField]
		private Text text = default;

		private Article article = default;

		public void Set(Article article, string optionalDescription = null)
		{
			if (article == null)
			{
				this.gameObject.SetActive(false);
			}
			else
			{
				// The text is rebuilt only when the article changes, so calling Set again with the
				// same article keeps the old text even if optionalDescription differs.
				if (this.article != article)
				{
					this.gameObject.SetActive(true);
					var sb = new StringBuilder();
					sb.AppendLine(Localization.Get(article.DisplayName));
					if (!string.IsNullOrEmpty(optionalDescription))
					{
						sb.AppendLine(optionalDescription);
					}
					sb.Append(article.Description);
					this.text.text = sb.ToString().Trim();
				}
			}
			this.article = article;
		}
	}
}

/*
 * Shows one slot row for each equipment slot of a ghost's shell and opens the article list to fill
 * a slot. Choosing an article returns any previously equipped item to the inventory, takes one of
 * the chosen article from the counts, stores it in the slot and rebuilds the rows.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TORVAVIA.SelectStages
{
	public class EquipArticle : MonoBehaviour
	{
		[SerializeField]
		private GameObject slotListItemPrefab = default;
		[SerializeField]
		private RectTransform contentsRoot = default;
		[SerializeField]
		private ArticleList articleList = default;
		[SerializeField]
		private ArticleWindow articleWindow = default;
		[SerializeField]
		private SpriteLoader characterImage;
		private Ghost Ghost { get; set; }

		public void OnCanceled()
		{
			this.gameObject.SetActive(false);
		}

		private void OnDisable()
		{
			foreach (Transform child in this.contentsRoot)
			{
				Destroy(child.gameObject);
			}
		}

		public void Show(Ghost ghost)
		{
			this.Ghost = ghost;
			this.characterImage.LoadAsync(null);
			this.characterImage.LoadAsync(ghost.Shell.FacePath);
			for (int i = 0; i < ghost.Shell.EquipmentSlotCount; i++)
			{
				var obj = Instantiate(this.slotListItemPrefab, this.contentsRoot, false);
				int index = i;
				var item = obj.GetComponent<Slot>();
				item.Set(ghost.EquipArticles[i], () => this.OnClickedSlot(index));
				item.SetEvent(this.ShowArticleWindow, () => this.ShowArticleWindow(null));
			}
			this.gameObject.SetActive(true);
		}

		private void OnClickedSlot(int slot)
		{
			// Only EquipableArticle items that the ghost accepts for this slot are listed, and the
			// slot's current item is offered for removal.
			this.articleList.Show<EquipableArticle>(article =>
			{
				this.articleList.gameObject.SetActive(false);
				if (this.Ghost.EquipArticles[slot] != null)
				{
					var removeArticle = this.Ghost.EquipArticles[slot];
					this.Ghost.EquipArticles[slot] = null;
					GameData.Instance.AddArticle(removeArticle, 1);
				}
				// A null article comes from the remove row, so the slot is left empty after the
				// old item is returned.
				if (article != null)
				{
					GameData.Instance.ArticleCounts[article]--;
				}
				this.Ghost.EquipArticles[slot] = article;
				// OnDisable is called directly to destroy the current rows before Show spawns new
				// ones.
				this.OnDisable();
				this.Show(this.Ghost);
			}, this.Ghost.EquipArticles[slot], a => this.Ghost.IsChangeableEquipment(a, slot));
		}

		public void ShowArticleWindow(Article article)
		{
			this.articleWindow.Set(article);
		}
	}
}

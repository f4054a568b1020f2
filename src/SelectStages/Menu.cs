/*
 * Menu panel whose buttons open the ghost list, the article list, the battle team view, the save
 * screen, the config and a return-to-title confirmation. Show stores a callback that OnCanceled
 * runs once and clears before hiding the panel. The create-slave button only shows a notice.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace TORVAVIA.SelectStages
{
	public class Menu : MonoBehaviour
	{
		[SerializeField] GhostList ghostList;
		[SerializeField] ArticleList articleList;
		[SerializeField] GhostMenu ghostMenu;
		[SerializeField] BattleTeamView battleTeamView;
		[SerializeField] SaveDataView saveDataView;
		[SerializeField] GameObject createSlavePrefab;

		private Action Callback { get; set; }

		public void Show(Action callback)
		{
			Callback = callback;
			gameObject.SetActive(true);
		}

		public void OnCanceled()
		{
			if (Callback != null)
			{
				Callback();
				// The callback is cleared after it runs, so a second cancel does not call it
				// again.
				Callback = null;
			}
			gameObject.SetActive(false);
		}

		public void OnClickedGhostListButton()
		{
			// Picking a ghost opens the ghost menu for it and passes this same method along.
			ghostList.Show(ghost =>
			{
				ghostMenu.Show(ghost, OnClickedGhostListButton);
			});
		}

		public void OnClickedArticleButton()
		{
			articleList.Show<Article>(OnSelectedArticle);
		}

		void OnSelectedArticle(Article article)
		{
			article.Use(transform, articleList);
		}

		public void OnClickedBattleTeamButton()
		{
			battleTeamView.Show();
		}

		public void OnClickedCreateSlaveButton()
		{
			UIResource.Instance.CreateNotice(Localization.Get("Script.CantCreateUnitInDemo"));
		}

		public void OnClickedSaveButton()
		{
			saveDataView.ShowAsSaveMode();
		}

		public void OnClickedTitleButton()
		{
			UIResource.Instance.CreateConfirmDialog(Localization.Get("SelectStage.Menu.ReturnToTitleWarning"),
				Localization.Get("SelectStage.Menu.ReturnToTitleWarningYes"), Localization.Get("SelectStage.Menu.ReturnToTitleWarningNo"), Title.LoadAsync);
		}

		public void OnClickedConfigButton()
		{
			ConfigView.Create();
		}
	}
}

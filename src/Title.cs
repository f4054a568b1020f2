/*
 * Drives the title scene. On start it makes this scene active and enables the load button only
 * when save data exists. On first run it stores a new GUID under "guid". It then eases the blur
 * size from 2 down to 0 and disables the blur. The button handlers start a new game, with a
 * confirmation first if saves exist, load a chosen save, open the config view, or quit.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TORVAVIA
{
	public class Title : MonoBehaviour
	{
		[SerializeField]
		SaveDataView saveDataView = default;
		[SerializeField]
		Button loadButton = default;
		[SerializeField]
		UnityStandardAssets.ImageEffects.BlurOptimized blur = default;

		IEnumerator Start()
		{
			SceneManager.SetActiveScene(gameObject.scene);

			loadButton.interactable = SaveData.Any;

			if (!Prefs.HasKey("guid"))
			{
				Prefs.SetString("guid", Guid.NewGuid().ToString());
				Prefs.Save();
			}

			blur.enabled = true;
			var blurSize = new EasingValue();
			blurSize.JumpTo(2f);
			blurSize.EaseTo(0f, 1f);
			while (!blurSize.Completed)
			{
				blur.blurSize = blurSize.Value;
				yield return null;
			}
			blur.enabled = false;
		}

		public void OnPressStart()
		{
			if (SaveData.Any)
			{
				UIResource.Instance.CreateConfirmDialog(Localization.Get("Title.startWhenSaveDataFound"), "yes",
					"no", () =>
					{
						GameData.CreateInitialData();
						SelectStage.LoadAsync(startInitialStage: true);
					});
			}
			else
			{
				GameData.CreateInitialData();
				SelectStage.LoadAsync(startInitialStage: true);
			}
		}

		public void OnClickedLoadButton()
		{
			saveDataView.ShowAsLoadMode((slot, saveData) =>
			{
				// Only a non-null save hides the view and loads the game; a null selection leaves
				// the view open.
				if (saveData != null)
				{
					saveDataView.gameObject.SetActive(false);
					GameData.Create(saveData);
					SelectStage.LoadAsync(startInitialStage: false);
				}
			});
		}

		public void OnClickedConfigButton()
		{
			ConfigView.Create();
		}

		public void OnPressQuit()
		{
			Debug.Log("quit");
			Application.Quit();
		}

		public static void LoadAsync()
		{
			SwitchSceneFading.LoadAsync("Title");
		}
	}
}

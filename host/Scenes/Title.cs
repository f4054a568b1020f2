// Builds the scene Title: the title's buttons, its blur, the version check and the save slots' list.
using TORVAVIA;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildTitle(Transform root)
		{
			var camera = Add<Camera>(Node("Camera", root));
			var blur = Add<UnityStandardAssets.ImageEffects.BlurOptimized>(camera.gameObject);
			var canvas = Canvas("Canvas", root, 0).transform;
			var saveDataView = SaveDataView(canvas);
			var title = Add<Title>(root.gameObject);
			Button("Start", canvas, title.OnPressStart);
			var load = Button("Load", canvas, title.OnClickedLoadButton);
			Button("Config", canvas, title.OnClickedConfigButton);
			Button("Quit", canvas, title.OnPressQuit);
			Add<Title>(root.gameObject, "saveDataView", saveDataView, "loadButton", load, "blur", blur);
			var versionChecker = Add<TORVAVIA.Titles.VersionChecker>(Node("VersionChecker", canvas));
			var version = Label("Version", versionChecker.transform);
			var message = Label("NewVersion", versionChecker.transform);
			Add<Button>(message.gameObject).onClick.AddListener(versionChecker.OnClickedNewVersionButton);
			Add<TORVAVIA.Titles.VersionChecker>(versionChecker.gameObject, "versionLabel", version, "newVersionMessageLabel", message);
		}

		/// <summary>
		/// The save slots' list, hidden until it is shown in save or load mode, with the button that hides it again.
		/// </summary>
		static SaveDataView SaveDataView(Transform parent)
		{
			var go = Node("SaveDataView", parent);
			go.SetActive(false);
			Add<BackKeyButton>(Button("Close", go.transform, () => go.SetActive(false)).gameObject);
			var scrollRect = Add<ScrollRect>(Node("Slots", go.transform));
			scrollRect.content = Add<RectTransform>(Node("Content", scrollRect.transform));
			return Add<SaveDataView>(go, "caption", Label("Caption", go.transform), "scrollRect", scrollRect,
				"saveDataViewItemPrefab", Load<GameObject>("Views/SaveDataViewItem"));
		}
	}
}

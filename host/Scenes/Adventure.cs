// The Adventure scene: the still behind the talk system; the adventure prefab is put under the root by Adventure.Start.
using TORVAVIA;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildAdventure(Transform root)
		{
			var canvas = Canvas("Canvas", root, 10);
			var still = Add<Image>(Node("Still", canvas.transform));
			still.gameObject.SetActive(false);
			Add<TORVAVIA.Adventure>(root.gameObject, "talkSystem", TalkSystem(canvas.transform), "stillImage", still);
		}

		/// <summary>
		/// A talk system under a canvas: a click on it or Submit goes on; one window with a face slot each side.
		/// Inactive until its first line.
		/// </summary>
		static TalkSystem TalkSystem(Transform parent)
		{
			var go = Node("TalkSystem", parent);
			go.SetActive(false);
			Add<Modal>(go);
			Add<KeyInterceptor>(go);
			var system = Add<TalkSystem>(go);
			Add<Button>(go).onClick.AddListener(system.OnClickedScreen);
			var window = Node("TalkWindow", go.transform);
			var submit = new UnityEvent();
			UnityEditor.Events.UnityEventTools.AddPersistentListener(submit, system.OnClickedScreen);
			Add<KeyBind>(window, "button", "Submit", "onButtonDown", submit);
			var message = Label("Message", window.transform);
			((RectTransform)message.transform).sizeDelta = new Vector2(800, 120);
			Add<Vibrate>(message.gameObject);
			var talkWindow = Add<TalkWindow>(window, "images", new[] { Add<TalkImage>(Node("Left", window.transform)), Add<TalkImage>(Node("Right", window.transform)) },
				"messageLabel", Add<JapaneseHyphenation>(message.gameObject), "characterNameLabel", Label("Name", window.transform));
			Set(system, "talkWindows", new[] { talkWindow });
			return system;
		}
	}
}

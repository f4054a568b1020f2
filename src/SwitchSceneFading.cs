using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORVAVIA
{
	/// <summary>
	/// Moves from the content scene to another: fades out through Fade, unloads every scene
	/// but Main, loads the next one additively beside Main and makes it the active scene, then
	/// fades in unless told not to. A request made while a switch runs is ignored.
	/// </summary>
	public static class SwitchSceneFading
	{
		private const string MainSceneName = "Main";
		private const float DefaultDuration = 0.5f;

		/// <summary>
		/// The object running the current switch. It lives in Main, so a reload of Main, which
		/// destroys it, also ends the switch.
		/// </summary>
		private static MonoBehaviour runner;

		private static string loadingSceneName;

		public static void LoadAsync(string sceneName)
		{
			LoadAsync(sceneName, DefaultDuration, DefaultDuration);
		}

		public static void LoadAsync(string sceneName, float fadeOut, float fadeIn)
		{
			Switch(sceneName, fadeOut, fadeIn, true);
		}

		/// <summary>
		/// Leaves the screen faded out; the new scene fades in itself when it is ready.
		/// </summary>
		public static void LoadAsyncWithoutFadeIn(string sceneName, float fadeOut)
		{
			Switch(sceneName, fadeOut, 0f, false);
		}

		/// <summary>
		/// Deactivates every root object of the scene.
		/// </summary>
		public static void DisableAllObjects(Scene scene)
		{
			foreach (var obj in scene.GetRootGameObjects())
			{
				obj.SetActive(false);
			}
		}

		private static void Switch(string sceneName, float fadeOut, float fadeIn, bool withFadeIn)
		{
			if (runner)
			{
				return;
			}
			runner = Fade.Instance;
			runner.StartCoroutine(SwitchCoroutine(sceneName, fadeOut, fadeIn, withFadeIn));
		}

		private static IEnumerator SwitchCoroutine(string sceneName, float fadeOut, float fadeIn, bool withFadeIn)
		{
			yield return Fade.Instance.FadeOut(fadeOut);

			// Main is made active first, so nothing is left without an active scene while the
			// content scenes go.
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(MainSceneName));
			var contentSceneNames = new List<string>();
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				var scene = SceneManager.GetSceneAt(i);
				if (scene.name != MainSceneName)
				{
					contentSceneNames.Add(scene.name);
				}
			}
			foreach (var name in contentSceneNames)
			{
				yield return SceneManager.UnloadSceneAsync(name);
			}

			// The new scene becomes active as soon as it is loaded, before its objects start, so
			// what they create is placed in it.
			loadingSceneName = sceneName;
			// Removed first, in case a switch that Main's reload cut short left it registered.
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneLoaded += OnSceneLoaded;
			yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

			if (withFadeIn)
			{
				yield return Fade.Instance.FadeIn(fadeIn);
			}
			runner = null;
		}

		private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (scene.name != loadingSceneName)
			{
				return;
			}
			SceneManager.sceneLoaded -= OnSceneLoaded;
			loadingSceneName = null;
			SceneManager.SetActiveScene(scene);
		}
	}
}

/*
 * Runs an adventure sequence in an additively loaded scene. LoadAsync parks the prefab and
 * completion callback in the static Builder before starting the load, and Start on this component
 * reads them, so LoadAsync must come first for each load. Start instantiates the prefab under
 * itself, drives its ScriptSystem through a ScriptTask with this object as the platform, and fades
 * in. It then polls each frame until the task stops processing, fades out and gives the callback
 * to the fade.
 */
using System;
using System.Collections;
using TORVAVIA.Adventures;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TORVAVIA
{
	/// <summary>
	/// アドベンチャー
	/// </summary>
	public class Adventure : MonoBehaviour, IScriptPlatform
	{
		/// <summary>
		/// インスタンスを取得する
		/// </summary>
		public static Adventure Instance { get; private set; }

		/// <summary>
		/// ビルダーを取得する
		/// </summary>
		private static Builder Builder { get; set; }

		/// <summary>
		/// レターボックスを取得する
		/// </summary>
		public LetterBox LetterBox {
			get { return null; }
		}

		/// <summary>
		/// トークシステムを取得する
		/// </summary>
		public TalkSystem TalkSystem {
			get { return this.talkSystem; }
		}

		/// <summary>
		/// トークシステム
		/// </summary>
		[SerializeField]
		private TalkSystem talkSystem;

		/// <summary>
		/// スチル画像
		/// </summary>
		[SerializeField]
		private Image stillImage;

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			// Clears the static reference only while it still points here, so an instance that set
			// itself in its own Awake is kept.
			if (Instance == this) {
				Instance = null;
			}
		}

		/// <summary>
		/// 非同期に生成する
		/// </summary>
		/// <param name="prefab">アドベンチャーのプレハブ</param>
		/// <param name="callback">完了後に実行する処理</param>
		/// <returns>非同期操作アセット</returns>
		public static AsyncOperation LoadAsync(GameObject prefab, Action callback)
		{
			Builder = new Builder();
			Builder.prefab = prefab;
			Builder.callback = callback;
			return SceneManager.LoadSceneAsync(Constants.AdventureSceneName, LoadSceneMode.Additive);
		}

		/// <summary>
		/// 開始する
		/// </summary>
		private IEnumerator Start()
		{
			Action callback = Builder.callback;
			GameObject prefab = Builder.prefab;
			// Cleared once read, so each scene load needs its own LoadAsync call to supply a
			// builder.
			Builder = null;

			GameObject go = Instantiate(prefab, this.transform);
			ScriptSystem system = go.GetComponent<ScriptSystem>();
			ScriptTask task = new ScriptTask(system, this);
			task.Start();

			Fade.Instance.FadeIn(null, 0.5f);
			while (task.Processing) {
				yield return null;
			}
			Fade.Instance.FadeOut(callback, 0.5f);
		}

		/// <summary>
		/// スチルをセットする
		/// </summary>
		/// <param name="sprite">スチル画像</param>
		public void SetStillImage(Sprite sprite)
		{
			this.stillImage.gameObject.SetActive(true);
			this.stillImage.sprite = sprite;
			this.stillImage.SetNativeSize();
		}
	}
}

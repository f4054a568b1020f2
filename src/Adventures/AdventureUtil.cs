/*
 * Coroutine that moves from the caller's scene into the adventure scene and back. It starts the
 * additive load with activation held, fades out, hides the caller scene's root objects, then lets
 * the load finish. The completion callback given to Adventure.LoadAsync runs the user callback,
 * disables the adventure scene's objects, reactivates the caller scene and clears the processing
 * flag. After that the adventure scene is unloaded and unused assets are freed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORVAVIA.Adventures
{
	/// <summary>
	/// アドベンチャーの処理補助クラス
	/// </summary>
	public class AdventureUtil
	{
		/// <summary>
		/// アドベンチャーを開始する
		/// </summary>
		/// <param name="sceneGameObject">元シーンのゲームオブジェクト</param>
		/// <param name="prefab">アドベンチャーのプレハブ</param>
		/// <param name="callback">完了後に実行する処理</param>
		/// <returns>呼び出し用コルーチン</returns>
		public static IEnumerator StartCoroutine(GameObject sceneGameObject, GameObject prefab, Action callback = null)
		{
			bool processing = true;
			AsyncOperation req = Adventure.LoadAsync(prefab, () => {
				if (callback != null) {
					callback();
				}
				Scene scene = SceneManager.GetSceneByName("Adventure");
				SwitchSceneFading.DisableAllObjects(scene);
				// 切り替えたらすぐに元のシーンを見せる
				SceneManager.SetActiveScene(sceneGameObject.scene);
				GameObject[] gameObjects = sceneGameObject.scene.GetRootGameObjects();
				foreach (GameObject go in gameObjects) {
					go.SetActive(true);
				}
				// Releases the wait loop below; set only from the adventure's fade-out callback.
				processing = false;
			});
			// フェードアウトを待たずに更新を止めてリソースの読み込みを開始する
			req.allowSceneActivation = false;
			// フェードアウトしてからメインシーンのオブジェクトをすべて非表示にする
			yield return Fade.Instance.FadeOut(0.5f);
			GameObject[] oldObjects = sceneGameObject.scene.GetRootGameObjects();
			foreach (GameObject go in oldObjects) {
				go.SetActive(false);
			}
			// 更新を再開できるようになるのを待つ
			req.allowSceneActivation = true;
			yield return req;
			// アドベンチャーが終わるのを待つ
			while (processing) {
				yield return null;
			}
			// シーンをアンロードして未使用アセットを解放する
			yield return SceneManager.UnloadSceneAsync("Adventure");
			yield return Resources.UnloadUnusedAssets();
		}
	}
}

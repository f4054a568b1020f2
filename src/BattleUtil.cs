/*
 * Sets the battle camera's water-mirror and shimmer effects from map properties, and runs a battle
 * as a coroutine. The coroutine starts loading the battle scene with activation held back, fades
 * out, hides the calling scene's root objects, then lets the load finish. The completion handler
 * given to Battle.LoadAsync passes on the result and context, disables the battle scene's objects,
 * and makes the calling scene active and visible again. The coroutine waits for that handler
 * before unloading the battle scene and unused assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TORVAVIA.Battles;

namespace TORVAVIA
{
	public static class BattleUtil
	{
		public static void InitializePostEffect(CameraController cameraController, TiledMap map)
		{
			// A waterMirror value of 0, which is also the default when the property is absent,
			// turns the mirror off.
			var waterY = map.Properties.TryGetValue("waterMirror", 0f);
			if(waterY != 0f)
			{
				cameraController.WaterMirror2D.enabled = true;
				// The integer part selects the row and the fraction shifts within it, so 3.25
				// passes row 3 and an offset of 0.75.
				cameraController.WaterMirror2D.SurfacePosition = StageUtil.GetCellPosition(0, (int)Mathf.Floor(waterY), 0.5f, (waterY % 1f)+0.5f);
				var alpha = map.Properties.TryGetValue("waterMirrorAlpha", 0.904f);
				cameraController.WaterMirror2D.Alpha = alpha;
			}
			else
			{
				cameraController.WaterMirror2D.enabled = false;
			}

			var shimmer = map.Properties.TryGetValue("shimmer", false);
			if(shimmer)
			{
				cameraController.Shimmer.enabled = true;
				cameraController.Shimmer.SurfacePosition = StageUtil.GetCellPosition(0, 2);
			}
			else
			{
				cameraController.Shimmer.enabled = false;
			}
		}

		public static IEnumerator StartBattleCoroutine(GameObject sceneGameObject, GameObject prefab, bool isSimulate = false, int enemyLevelOffset = 0, Action<BattleResultType, Battles.Context> callback = null)
		{
			var processing = true;
			var req = Battle.LoadAsync(prefab, isSimulate, enemyLevelOffset, a=>
			{
				if(callback != null) callback(a, Battle.Instance.Context);
				var scene = SceneManager.GetSceneByName(Constants.BattleSceneName);
				SwitchSceneFading.DisableAllObjects(scene);
				SceneManager.SetActiveScene(sceneGameObject.scene);
				foreach(var obj in sceneGameObject.scene.GetRootGameObjects())
				{
					obj.SetActive(true);
				}
				processing = false;
			});
			// Activation stays off until the fade and hiding are done, so the battle scene cannot
			// appear over the current one.
			req.allowSceneActivation = false;

			yield return Fade.Instance.FadeOut(0.5f);
			foreach(var obj in sceneGameObject.scene.GetRootGameObjects())
			{
				obj.SetActive(false);
			}

			req.allowSceneActivation = true;
			yield return req;
			// The handler clears processing, so unloading waits until the calling scene has been
			// restored.
			while(processing)
			{
				yield return null;
			}
			yield return SceneManager.UnloadSceneAsync(Constants.BattleSceneName);
			yield return Resources.UnloadUnusedAssets();
		}
	}
}

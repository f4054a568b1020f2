/*
 * Runs battles back to back at an accelerated time scale to tune an enemy level offset toward a
 * target win rate. The save in slot 0 is loaded once. Each round rebuilds game data from that
 * save, or from initial data if there is none, then loads the stage prefab, runs one battle and
 * tallies the result in a Log kept per offset. The offset steps down while its win rate is below
 * the target and up otherwise. Every round logs the offset whose rate lies nearest the target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TORVAVIA
{
	public class Simulate : MonoBehaviour
	{
		[SerializeField]
		PrefabReferer stagePrefab = default;

		[SerializeField, Range(1f, 100f)]
		float timeScale = 100f;

		private void Start()
		{
			// Time.timeScale is global, so this speed-up lasts beyond this component until
			// something resets it.
			Time.timeScale = timeScale;

			TaskManager.Instance.StartCoroutine(Coroutine());
		}

		private IEnumerator Coroutine()
		{
			int enemyLevelOffset = 0;
			var logs = new Dictionary<int, Log>();
			var saveData = SaveData.Load(slot: 0);
			while (true)
			{
				if (saveData != null)
				{
					GameData.Create(saveData);
				}
				else
				{
					GameData.CreateInitialData();
				}
					
				Fade.Instance.FadeOut(0.5f);
				var loader = stagePrefab.Load();
				yield return loader;
				var resultType = BattleResultType.Win;
				yield return BattleUtil.StartBattleCoroutine(gameObject, loader.Asset, true, enemyLevelOffset, (_resultType, context) =>
				{
					resultType = _resultType;
				});
				if (!logs.TryGetValue(enemyLevelOffset, out var log))
				{
					log = new Log();
					logs.Add(enemyLevelOffset, log);
				}
				if (resultType == BattleResultType.Win)
				{
					log.WinCount++;
				}
				else
				{
					log.LoseCount++;
				}
				// Example: offset 0 with 1 win and 2 losses has rate 0.33, which is below 0.4, so
				// the next battle uses offset -1.
				if (log.WinningRate < Log.TargetWinningRate)
				{
					enemyLevelOffset--;
				}
				else
				{
					enemyLevelOffset++;
				}
				var nearestPoint = logs.OrderBy(a => Mathf.Abs(a.Value.WinningRate - Log.TargetWinningRate)).First();
				var summary = logs.ToDictionary(a => a.Key, a => a.Value.WinningRate);
				Debug.Log($"total test count : {logs.Sum(a => a.Value.Count)}, current enemy level offset : {enemyLevelOffset}, final enemy level offset : {nearestPoint.Key}"
					+ $", summay : {MiniJSON.Json.Serialize(summary)}");
			}
		}

		public class Log
		{
			public const float TargetWinningRate = 0.4f;
			public int WinCount { get; set; }
			public int LoseCount { get; set; }
			public float WinningRate
			{
				get
				{
					// An offset with no battles reports a rate of 0 instead of dividing by zero.
					if (Count == 0) return 0;
					return (float)WinCount / Count;
				}
			}
			public int Count => WinCount + LoseCount;
		}
	}
}

/*
 * Scene component carrying one battle map's settings: tiled map, weather, demo and escape flags,
 * and whether killing all enemies clears the battle. Its BattleStartScript and any
 * BattleCycleScript components on the same object are looked up on first access and then cached.
 */
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA {
	[RequireComponent(typeof(BattleStartScript))]
	public class Stage : MonoBehaviour {
		public TiledMapFile tiledMap;
		[SerializeField]
		bool clearWhenKillAllEnemies = true;
		[SerializeField]
		WeatherType weather;
		[SerializeField]
		bool isDemo;
		[SerializeField]
		bool escapable;

		BattleStartScript startScript;
		BattleCycleScript[] cycleScripts;

		public WeatherType Weather {
			get {
				return weather;
			}
		}
		public bool IsDemo {
			get {
				return this.isDemo;
			}
		}
		public bool ClearWhenKillAllEnemies {
			get {
				return this.clearWhenKillAllEnemies;
			}
		}
		public bool Escapable {
			get {
				return this.escapable;
			}
		}

		public BattleStartScript StartScript {
			get {
				return startScript ?? (startScript = GetComponent<BattleStartScript>());
			}
		}
		public BattleCycleScript[] CycleScripts {
			get {
				// GetComponents returns an empty array rather than null when there are none, so
				// the lookup runs only once.
				return cycleScripts ?? (cycleScripts = GetComponents<BattleCycleScript>());
			}
		}
	}
}

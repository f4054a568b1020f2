/*
 * Plain settings bag for starting a battle and receiving its result.
 */
using System;
using UnityEngine;

namespace TORVAVIA.Battles
{
	public class Builder
	{
		public GameObject stagePrefab;
		public Action<BattleResultType> callback;
		public bool IsSimulate;
		public int EnemyLevelOffset;
	}
}

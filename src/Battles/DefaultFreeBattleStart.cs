using System.Collections;
using UnityEngine;

namespace TORVAVIA.Battles
{
	/// <summary>
	/// A free battle that deploys the enemies its stage names, each on its tag, at the free battle's enemy level.
	/// </summary>
	public class DefaultFreeBattleStart : FreeBattleStart
	{
		[System.Serializable]
		struct Enemy
		{
			public string tag;
			public ShellType shell;
		}

		[SerializeField]
		Enemy[] enemies;

		protected override IEnumerator DeployEnemyCoroutine(int enemyLevel)
		{
			foreach (var enemy in enemies)
			{
				yield return CreateEnemy(enemy.tag, enemy.shell.Load(), enemyLevel);
			}
		}
	}
}

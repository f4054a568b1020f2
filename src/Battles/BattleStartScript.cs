/*
 * Base for the single start script on a stage object. It holds the money and unlock-point rewards
 * set in the inspector, optional reward articles and abstract treasure data. ShowPurpose stores
 * the objective message on the battle, shows a notice and waits until the notice's callback fires.
 */
namespace TORVAVIA.Battles {
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using TORVAVIA;

	[DisallowMultipleComponent]
	[RequireComponent(typeof(Stage))]
	public abstract class BattleStartScript : BattleScript {
		[SerializeField]
		private int rewardMoney;
		[SerializeField]
		private int rewardUnlockAbilityPoint;

		public virtual Article[] RewardArticles { get { return null; } }

		public abstract IEnumerable<KeyValuePair<int, object>> Treasures { get; }

		public int RewardMoney { get { return this.rewardMoney; } }

		public int RewardUnlockAbilityPoint { get { return this.rewardUnlockAbilityPoint; } }

		protected IEnumerator ShowPurpose(Unit target) {
			string jobName = null;
			// Without a job, the {class} token is given a null name.
			if (target.Ghost.Job) {
				jobName = Localization.Get(target.Ghost.Job.DisplayName);
			}
			return ShowPurpose(Localization.Get("Battle.Purpose.DefeatEnemy", "{class}", jobName, "{enemy}", Localization.Get(target.Ghost.Name)));
		}

		protected IEnumerator ShowPurpose(string message) {
			Battle.Instance.PurposeMessage = message;
			var done = false;
			UIResource.Instance.CreateNotice(message, () => { done = true; });
			while (!done) {
				yield return null;
			}
		}
	}
}

/*
 * Base for battle actions that records the cost of using an ability. Subclasses call BaseExecute,
 * which bumps the unit's use count for the ability and subtracts its MP cost. Only for friendly
 * units does it charge money and the held article count in the shared game data. The consumed
 * article is counted on the unit for any party, and the shell type and base ability name are
 * logged in the battle context.
 */
using UnityEngine;

namespace TORVAVIA.Battles
{
	/// <summary>
	/// 行動
	/// </summary>
	public abstract class Action
	{
		/// <summary>
		/// 行動を生成する
		/// </summary>
		/// <param name="unit">行動主</param>
		/// <param name="ability">特技</param>
		protected Action(Unit unit, IActionAbility ability)
		{
			this.Unit = unit;
			this.Ability = ability;
		}

		/// <summary>
		/// 行動ユニットを取得する
		/// </summary>
		public Unit Unit {
			get; private set;
		}

		/// <summary>
		/// 特技を取得する
		/// </summary>
		public IActionAbility Ability {
			get; private set; 
		}

		/// <summary>
		/// 実行する
		/// </summary>
		protected void BaseExecute()
		{
			this.Unit.UsedCounts[this.Ability] += 1;
			this.Unit.MPCount -= this.Ability.MPCost;
			if (this.Unit.Party == PartyType.Friend) {
				GameData.Instance.Money -= this.Ability.GetMoneyCost(this.Unit.Ghost.Level);
			}
			if (this.Ability.ConsumeArticle) {
				if (this.Unit.Party == PartyType.Friend) {
					// プレイヤーの場合は所持数を減らす
					GameData.Instance.ArticleCounts[this.Ability.ConsumeArticle]--;
				}
				this.Unit.ConsumedArticleCounts[Ability.ConsumeArticle]++;
			}
			// 戦闘コンテキストにシェル種類と、戦闘で使われた特技名を記録する
			string abName = (this.Ability as Ability).initialLevelAbility.name;
			this.Unit.Battle.Context.AddUsedAbility(this.Unit.Ghost.Shell.ShellType, abName);
		}
	}
}

using Addition = TORVAVIA.Addition;

namespace TORVAVIA
{
	/// <summary>
	/// 仮想的な状態を使って個別に計算を行えるようにするクラス
	/// </summary>
	public class UnitAttackStatus
	{
		/// <summary>
		/// ユニットを取得する
		/// </summary>
		public readonly Battles.Unit unit;

		/// <summary>
		/// 攻撃特技を取得する
		/// </summary>
		public readonly EngageAbility ability;

		/// <summary>
		/// ステータスを取得する
		/// </summary>
		public readonly UnitStatus status;

		/// <summary>
		/// 生成する
		/// </summary>
		/// <param name="unit">ユニット</param>
		/// <param name="ability">特技</param>
		public UnitAttackStatus(Battles.Unit unit, EngageAbility ability)
		{
			this.unit = unit;
			this.ability = ability;
			// Holds a status computed for this ability alone; changes to it do not reach the unit.
			this.status = unit.ComputeStatus();
			// Adding the ability's attack status may unlock conditional statuses that depend on
			// its factors.
			this.status.Add(ability.attackStatus);
		}

		/// <summary>
		/// 反動値を取得する
		/// </summary>
		public float RecoilScore {
			get {
				float result = 0f;
				if (this.status.AttackStatus.RecoilCount > 0) {
					foreach (Addition recoil in this.status.AttackStatus.Recoils) {
						// Each recoil's harm is weighted by its probability and subtracted, so
						// this score is zero or below when harms are positive, e.g. 0.5 chance of
						// 20 harm gives -10.
						result -= recoil.Probability * recoil.State.GetHarmScore(this.unit, recoil.Parameters);
					}
				}
				return result;
			}
		}
	}
}

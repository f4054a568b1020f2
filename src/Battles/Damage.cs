using UnityEngine;

namespace TORVAVIA.Battles
{
	/// <summary>
	/// ダメージ計算結果
	/// </summary>
	public class Damage
	{
		/// <summary>
		/// ダメージの種類
		/// </summary>
		public readonly DamageType Type;

		/// <summary>
		/// クリティカルかどうか
		/// </summary>
		public readonly Critical Critical;

		/// <summary>
		/// 属性有効かどうか
		/// </summary>
		public readonly EffectiveType EffectiveType;

		/// <summary>
		/// 落下したかどうか
		/// </summary>
		public readonly bool DivingAttack;

		/// <summary>
		/// ダメージを生成する
		/// </summary>
		/// <param name="type">ダメージの種類</param>
		/// <param name="value">ダメージ量</param>
		/// <param name="resultType">ダメージ結果の種類</param>
		/// <param name="critical">クリティカルかどうか</param>
		/// <param name="effectiveType">属性が有効かどうか</param>
		/// <param name="divingAttack">落下したかどうか</param>
		public Damage(DamageType type, int value, DamageResultType resultType,
			Critical critical, EffectiveType effectiveType, bool divingAttack)
		{
			this.Type = type;
			this.Value = value;
			this.ResultType = resultType;
			this.Critical = critical;
			this.EffectiveType = effectiveType;
			this.DivingAttack = divingAttack;
		}

		/// <summary>
		/// ダメージ量を取得する
		/// </summary>
		public int Value {
			get; private set;
		}

		/// <summary>
		/// ダメージ結果の種類を取得する
		/// </summary>
		public DamageResultType ResultType {
			get; private set;
		}

		/// <summary>
		/// ガード効果を実行する
		/// </summary>
		/// <param name="guard">ガード効果</param>
		public void ExecuteGuard(float guard)
		{
			if (guard == 1f) {
				this.ResultType = DamageResultType.Fail;
			} else {
				// Guard is a fraction removed from the damage, rounded down, e.g. 37 with 0.25
				// gives 27; exactly 1 turns the hit into a miss instead.
				this.Value = Mathf.FloorToInt(this.Value * (1f - guard));
			}
		}

		/// <summary>
		/// サブテキストを取得する
		/// </summary>
		public string[] SubTexts {
			get {
				System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
				// Labels are shown only for a successful hit; a miss shows none.
				if (this.ResultType == DamageResultType.Success) {
					if (this.Critical == Critical.Success) {
						result.Add("Critical");
					}
					if (this.Critical == Critical.Strong) {
						result.Add("Critical!!");
					}
					if (this.EffectiveType == EffectiveType.Resist) {
						result.Add("Resist");
					} else if (this.EffectiveType == EffectiveType.Weak) {
						result.Add("Weak");
					}
				}
				return result.ToArray();
			}
		}

		/// <summary>
		/// 文言を取得する
		/// </summary>
		public string Text {
			get {
				switch (ResultType) {
				case DamageResultType.Success:               
					return Value.ToString();
				case DamageResultType.Fail:
					return "miss";
				}
				Debug.Log("wrong damage result type");
				// Result types other than Success and Fail give null text.
				return null;
			}
		}
	}
}

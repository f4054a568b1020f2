/*
 * Holds a unit's combined stats and merges status sources into it. Create copies a serialized
 * source. Merge folds another status in by adding base values and attack stats, combining boost
 * and defense tables, OR-ing flag sets, taking the larger ZOC and summing the count offset. A
 * source whose condition factors are not all present in the attack factors is parked in a disabled
 * list and merged later, once an added attack status supplies them. FinalStatus is a cached result
 * that each Merge resets, and the Get...Boost methods turn the tables into multipliers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// ユニットのステータスを扱うクラス
	/// </summary>
	public class UnitStatus
	{
		/// <summary>
		/// 能力値前提属性
		/// </summary>
		private FactorTypes conditionFactors;

		/// <summary>
		/// 基礎値加算
		/// </summary>
		private FloatDictionary<StatusType> BoostStatus {
			// Created on first access; the raw field stays null until then, which Merge and
			// FinalStatus check to tell whether any boost was set.
			get { return this.boostStatus ?? (this.boostStatus = new FloatDictionary<StatusType>()); }
		}

		/// <summary>
		/// 攻撃時能力値
		/// </summary>
		private AttackStatus attackStatus;

		/// <summary>
		/// 攻撃時能力値を取得する
		/// </summary>
		public AttackStatus AttackStatus {
			get { return this.attackStatus ?? (this.attackStatus = new AttackStatus()); }
		}

		/// <summary>
		/// 能力値加算
		/// </summary>
		private FloatDictionary<StatusType> boostStatus;

		/// <summary>
		/// 能力値
		/// </summary>
		private IntStatus baseStatus;

		/// <summary>
		/// 基礎値を取得する
		/// </summary>
		public IntStatus BaseStatus {
			get { return this.baseStatus ?? (this.baseStatus = new IntStatus()); }
		}

		/// <summary>
		/// 攻撃時属性増加率
		/// </summary>
		private FloatDictionary<ElementTypes> BoostElements {
			get { return this.boostElements ?? (this.boostElements = new FloatDictionary<ElementTypes>()); }
		}

		/// <summary>
		/// 攻撃時属性増加率
		/// </summary>
		private FloatDictionary<ElementTypes> boostElements;

		/// <summary>
		/// 攻撃時吸収属性を取得する
		/// </summary>
		public ElementTypes AbsorbElements { get; private set; }

		/// <summary>
		/// 攻撃時特性増加率
		/// </summary>
		private FloatDictionary<FactorTypes> BoostFactors {
			get { return this.boostFactors ?? (this.boostFactors = new FloatDictionary<FactorTypes>()); }
		}

		/// <summary>
		/// 攻撃時特性増加率
		/// </summary>
		private FloatDictionary<FactorTypes> boostFactors;

		/// <summary>
		/// 属性耐性
		/// </summary>
		public FloatDictionary<ElementTypes> DefenseElements {
			get { return this.defenseElements ?? (this.defenseElements = new FloatDictionary<ElementTypes>()); }
		}

		/// <summary>
		/// 属性耐性
		/// </summary>
		private FloatDictionary<ElementTypes> defenseElements;

		/// <summary>
		/// 特性耐性
		/// </summary>
		private FloatDictionary<FactorTypes> DefenseFactors {
			get { return this.defenseFactors ?? (this.defenseFactors = new FloatDictionary<FactorTypes>()); }
		}

		/// <summary>
		/// 特性耐性
		/// </summary>
		private FloatDictionary<FactorTypes> defenseFactors;

		/// <summary>
		/// 種族を取得する
		/// </summary>
		public FamilyTypes Families { get; private set; }

		/// <summary>
		/// 特技リスト
		/// </summary>
		public List<Ability> Abilities {
			get { return this.abilities ?? (this.abilities = new List<Ability>()); }
		}

		/// <summary>
		/// 特技リスト
		/// </summary>
		private List<Ability> abilities;

		/// <summary>
		/// 常駐効果リスト
		/// </summary>
		public HashSet<DurableState> PermanentStates {
			get { return this.permanentStates ?? (this.permanentStates = new HashSet<DurableState>()); }
		}

		/// <summary>
		/// 常駐効果リスト
		/// </summary>
		private HashSet<DurableState> permanentStates;

		/// <summary>
		/// 常駐効果数
		/// </summary>
		public int PermanentStatesCount {
			// Reads the field rather than the property so counting does not create an empty set.
			get { return this.permanentStates == null ? 0 : this.permanentStates.Count; }
		}

		/// <summary>
		/// 事象耐性を取得する
		/// </summary>
		public StateTypes Resists { get; private set; }

		/// <summary>
		/// 停止可能な地形
		/// </summary>
		public CellTypes StoppableCellTypes { get; private set; }

		/// <summary>
		/// 通過可能な地形
		/// </summary>
		public CellTypes TraversableCellTypes { get; private set; }

		/// <summary>
		/// 有利を取る地形
		/// </summary>
		public CellTypes ProperCellTypes { get; private set; }

		/// <summary>
		/// 地形適正を無視するかどうかを取得する
		/// </summary>
		public bool IgnoreCellCost { get; private set; }

		/// <summary>
		/// 特殊能力
		/// </summary>
		public SpecialPowerTypes SpecialPowerTypes { get; private set; }

		/// <summary>
		/// ZOC
		/// </summary>
		public int Zoc { get; private set; }

		/// <summary>
		/// 使用回数修正値
		/// </summary>
		public int CastableAbilityCountOffset { get; private set; }

		/// <summary>
		/// 無効化中のステータスリスト
		/// </summary>
		private List<UnitStatus> DisabledStatuses {
			get { return this.disabledStatuses ?? (this.disabledStatuses = new List<UnitStatus>()); }
		}

		/// <summary>
		/// 無効化中のステータスリスト
		/// </summary>
		private List<UnitStatus> disabledStatuses;

		/// <summary>
		/// 現在の能力値を取得する
		/// </summary>
		public IntStatus FinalStatus {
			get {
				// Computed once and cached; Merge clears the cache, but changes made directly
				// through BaseStatus or AttackStatus do not.
				if (this.finalStatus == null) {
					if (this.baseStatus == null) {
						this.finalStatus = new IntStatus();
					} else if (this.boostStatus == null) {
						// With no boosts the base values are copied, so the MP clamps below leave
						// baseStatus as it is.
						this.finalStatus = new IntStatus();
						this.finalStatus.Add(this.baseStatus);
					} else {
						this.finalStatus = new IntStatus();
						foreach (KeyValuePair<StatusType, int> it in this.BaseStatus) {
							// Each base value is scaled by its boost and truncated toward zero,
							// e.g. 45 with a boost of 1.1 gives 49.
							this.finalStatus[it.Key] = (int)(it.Value * this.BoostStatus[it.Key]);
						}
					}
					// Applied after boosting: a boosted MP of 120 reads as 99, and an MP回復 of -3
					// reads as 0.
					this.finalStatus[StatusType.MP] = Mathf.Min(this.finalStatus[StatusType.MP], 99);
					this.finalStatus[StatusType.MP回復] = Mathf.Max(this.finalStatus[StatusType.MP回復], 0);
				}
				return this.finalStatus;
			}
		}

		/// <summary>
		/// 現在の能力値
		/// </summary>
		private IntStatus finalStatus;

		/// <summary>
		/// 属性の一覧
		/// </summary>
		private static readonly ElementTypes[] elementTypesCache = Enum.GetValues(typeof(ElementTypes)).Cast<ElementTypes>().ToArray();

		/// <summary>
		/// ステータスを作る
		/// </summary>
		/// <param name="source">ステータス元</param>
		/// <returns>ステータス</returns>
		public static UnitStatus Create(UnitStatusSource source)
		{
			UnitStatus status = new UnitStatus();
			// Unlike Merge this assigns fields directly, so no condition check is made and the new
			// status starts with no disabled list; conditionFactors is kept for when this status
			// is merged into another.
			status.conditionFactors = source.ConditionFactors;
			if (source.AttackStatus != null) {
				status.AttackStatus.Add(source.AttackStatus);
			}
			// Merge and the boost getters test these fields for null and skip a table that is
			// unset.
			status.baseStatus = source.Status.TryConvert();
			status.boostStatus = source.BoostStatus.TryConvert();
			status.boostElements = source.BoostElements.TryConvert();
			status.boostFactors = source.BoostFactors.TryConvert();
			status.defenseElements = source.DefenseElements.TryConvert();
			status.AbsorbElements = source.AbsorbElements;
			status.defenseFactors = source.DefenseFactors.TryConvert();
			status.Families = source.Families;
			status.Resists = source.Resists;
			status.StoppableCellTypes = source.StoppableCellTypes;
			status.TraversableCellTypes = source.TraversableCellTypes;
			status.ProperCellTypes = source.ProperCellTypes;
			status.IgnoreCellCost = source.IgnoreCellCost;
			status.SpecialPowerTypes = source.SpecialPowerTypes;
			status.Zoc = source.Zoc;
			status.CastableAbilityCountOffset = source.CastableAbilityCountOffset;
			if (source.Abilities != null) {
				foreach (Ability ability in source.Abilities) {
					// Goes through the public AddAbility, so first-pass passive bonuses of each
					// ability are merged into this status right away.
					status.AddAbility(ability);
				}
			}
			if (source.PermanentStates != null && source.PermanentStates.Length > 0) {
				status.PermanentStates.UnionWith(source.PermanentStates);
			}
			return status;
		}

		/// <summary>
		/// 攻撃時能力値を足しこむ
		/// </summary>
		/// <param name="src">攻撃時能力値</param>
		public void Add(AttackStatus src)
		{
			// Adding attack stats can add factors, so parked conditional statuses are retried at
			// once.
			this.AttackStatus.Add(src);
			this.TryEnableConditionalStatus();
		}

		/// <summary>
		/// 能力値を足しこむ
		/// </summary>
		/// <param name="src">能力値</param>
		public void Merge(UnitStatus src)
		{
			if (src == null) {
				return;
			}
			// All of src's condition factors must already be in this attack status; e.g.
			// conditions A|B against factors A alone park src untouched until an Add brings B.
			if ((this.AttackStatus.Factors & src.conditionFactors) != src.conditionFactors) {
				this.DisabledStatuses.Add(src);
				return;
			}
			// Cache reset before anything changes so FinalStatus is rebuilt on its next read.
			this.finalStatus = null;
			if (src.attackStatus != null) {
				// Uses Add rather than AttackStatus.Add so factors brought by src can unlock
				// statuses parked earlier, before the rest of src is merged.
				this.Add(src.AttackStatus);
			}
			if (src.baseStatus != null) {
				this.BaseStatus.Add(src.BaseStatus);
			}
			if (src.boostStatus != null) {
				this.BoostStatus.Mul(src.BoostStatus);
			}
			if (src.boostElements != null) {
				this.BoostElements.Mul(src.BoostElements);
			}
			if (src.boostFactors != null) {
				this.BoostFactors.Mul(src.BoostFactors);
			}
			this.AbsorbElements |= src.AbsorbElements;
			if (src.defenseElements != null) {
				this.DefenseElements.Mul(src.DefenseElements);
			}
			if (src.defenseFactors != null) {
				this.DefenseFactors.Mul(src.DefenseFactors);
			}
			this.Families |= src.Families;
			this.Resists |= src.Resists;
			this.StoppableCellTypes |= src.StoppableCellTypes;
			this.TraversableCellTypes |= src.TraversableCellTypes;
			this.ProperCellTypes |= src.ProperCellTypes;
			this.SpecialPowerTypes |= src.SpecialPowerTypes;
			// ZOC takes the larger value, e.g. 1 and 2 give 2, while the cast count offset adds
			// up, e.g. 1 and 2 give 3.
			this.Zoc = Mathf.Max(this.Zoc, src.Zoc);
			this.CastableAbilityCountOffset += src.CastableAbilityCountOffset;
			if (src.abilities != null) {
				foreach (Ability ability in src.Abilities) {
					// Passing false copies src's abilities without merging their passive bonuses
					// here.
					this.AddAbility(ability, false);
				}
			}
			if (src.disabledStatuses != null && src.disabledStatuses.Count > 0) {
				foreach (UnitStatus status in src.disabledStatuses) {
					// Each of src's parked statuses is merged into this one, rechecked against
					// this status's attack factors, and parked here again if still unmet.
					this.Merge(status);
				}
			}
			if (src.permanentStates != null && src.permanentStates.Count > 0) {
				this.PermanentStates.UnionWith(src.permanentStates);
			}
		}

		/// <summary>
		/// 能力値式を適用する
		/// </summary>
		private void TryEnableConditionalStatus()
		{
			if (this.disabledStatuses == null) {
				return;
			}
			// Loops until no parked status qualifies, restarting the search each time because
			// merging one can add factors through Add that unlock another, and can also park new
			// entries.
			for (; ; ) {
				int index = this.DisabledStatuses.FindIndex(a => {
					return (this.AttackStatus.Factors & a.conditionFactors) == a.conditionFactors;
				});
				if (index < 0) {
					break;
				}
				UnitStatus status = this.DisabledStatuses[index];
				// Removed before merging so the nested Merge, which may run this search again,
				// cannot pick the same status twice.
				this.DisabledStatuses.RemoveAt(index);
				this.Merge(status);
			}
		}

		/// <summary>
		/// 特技を習得する
		/// </summary>
		/// <param name="ab">特技</param>
		public void AddAbility(Ability ab)
		{
			this.AddAbility(ab, true);
		}

		/// <summary>
		/// 特技を習得する
		/// </summary>
		/// <param name="ab">特技</param>
		/// <param name="mergePassiveAbilityEffect">パッシブ効果を反映するかどうか</param>
		private void AddAbility(Ability ab, bool mergePassiveAbilityEffect)
		{
			PassiveAbility passive = ab as PassiveAbility;
			if (passive) {
				// Second-pass passives only join the list here; their bonuses are applied later by
				// ExecuteSecondPass when its conditions hold.
				if (!passive.IsSecondPass && mergePassiveAbilityEffect) {
					// パッシブ効果を反映させる
					foreach (UnitStatus bonus in passive.PassiveStatuses) {
						this.Merge(bonus);
					}
				}
				this.Abilities.Add(ab);
			} else {
				// 上位互換がセットされている場合は最新の特技に切り替えて、同じ特技を覚える
				int index = this.Abilities.FindIndex(a => a.initialLevelAbility == ab.initialLevelAbility);
				if (index >= 0) {
					Ability learned = this.Abilities[index];
					if (learned.levelUppedCount < ab.levelUppedCount) {
						this.Abilities[index] = ab;
					}
				} else {
					this.Abilities.Add(ab);
				}
			}
		}

		/// <summary>
		/// 二次配点を実行する
		/// </summary>
		/// <param name="lifeRate">部隊全体のHP割合</param>
		/// <param name="selfParty">二次配点を実行するユニットの所属</param>
		/// <param name="actionPoint">獲得済みの行動力</param>
		public void ExecuteSecondPass(float lifeRate, PartyType selfParty, float actionPoint)
		{
			if (this.abilities == null) {
				return;
			}
			if (lifeRate == 0f) {
				// 部隊が全滅している場合は不要
				return;
			}
			// ToArray snapshots the passives because merging bonuses can add abilities to this
			// list during the loop.
			foreach (PassiveAbility ability in this.Abilities.OfType<PassiveAbility>().ToArray()) {
				if (ability.IsSecondPass && ability.JudegePassiveStatusCondition(lifeRate, selfParty, actionPoint)) {
					foreach (UnitStatus bonus in ability.PassiveStatuses) {
						this.Merge(bonus);
					}
				}
			}
		}

		/// <summary>
		/// 限定属性による攻撃上昇値を取得する
		/// </summary>
		/// <param name="attackElements">発動予定遠隔属性</param>
		/// <returns>発動予定限定属性に見合った攻撃上昇値</returns>
		public float GetAttackElementsBoost(ElementTypes attackElements)
		{
			float result = 1f;
			if (this.boostElements != null) {
				// 限定属性による攻撃上昇値を算出
				foreach (KeyValuePair<ElementTypes, float> it in this.BoostElements) {
					// 条件が一致するようであれば上昇値に乗算
					if ((it.Key & attackElements) != 0) {
						// Every entry whose element flags overlap the attack elements multiplies
						// in, e.g. matching entries of 1.2 and 1.5 give 1.8; no match leaves 1.
						result *= it.Value;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// 特性適性による攻撃上昇値を取得する
		/// </summary>
		/// <param name="attackFactors">発動予定特性</param>
		/// <returns>発動予定特性に見合った攻撃上昇値</returns>
		public float GetAttackFactorsBoost(FactorTypes attackFactors)
		{
			float result = 1f;
			if (this.boostFactors != null) {
				// 特性適性による攻撃上昇値を算出
				foreach (KeyValuePair<FactorTypes, float> it in this.BoostFactors) {
					// 条件が一致するようであれば上昇値に乗算
					if ((it.Key & attackFactors) != 0) {
						// Same overlap rule as for elements, applied to factor flags.
						result *= it.Value;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// 相性による攻撃上昇値を取得する
		/// </summary>
		/// <param name="antiFamilies">種族相性</param>
		/// <returns>種族相性に見合った攻撃上昇値</returns>
		public float GetAntiFamiliesBoost(FamilyTypes antiFamilies)
		{
			float result = 1f;
			if ((this.Families & antiFamilies) != FamilyTypes.None) {
				// Any shared family flag gives a flat 1.5, however many flags overlap.
				result *= 1.5f;
			}
			return result;
		}

		/// <summary>
		/// 特性耐性による防御値を取得する
		/// </summary>
		/// <param name="attackFactors">受ける可能性がある特性</param>
		/// <returns>受ける可能性がある特性に見合った防御値</returns>
		public float GetDefenseFactorsBoost(FactorTypes attackFactors)
		{
			if (this.defenseFactors == null) {
				return 1f;
			}
			float result = 1f;
			// 特性耐性による防御上昇値を算出
			foreach (KeyValuePair<FactorTypes, float> it in this.DefenseFactors) {
				// 条件が一致するようであれば上昇値に乗算
				if ((it.Key & attackFactors) != 0) {
					result *= it.Value;
				}
			}
			return result;
		}

		/// <summary>
		/// 属性耐性による防御値を取得する
		/// </summary>
		/// <param name="attackElements">受ける可能性がある属性</param>
		/// <returns>受ける可能性がある属性に見合った防御値</returns>
		public float GetDefenseElementsBoost(ElementTypes attackElements)
		{
			// Returns 1 when there is no attack element or no resistance entry at all.
			if (attackElements == ElementTypes.None) {
				return 1f;
			}
			if (this.defenseElements == null) {
				return 1f;
			}
			if (this.defenseElements.Count == 0) {
				return 1f;
			}
			float? baseBoost = null;
			float? otherBoost = null;
			// Resistances of the attacked elements are split into base and other kinds, only the
			// highest of each kind counts, and the two maxima multiply: base 0.5 and 0.8 with
			// other 1.2 give 0.8 × 1.2 = 0.96.
			foreach (ElementTypes it in elementTypesCache) {
				if ((attackElements & it) != 0) {
					if (it.IsBaseType()) {
						if (baseBoost == null || baseBoost.Value < this.DefenseElements[it]) {
							baseBoost = this.DefenseElements[it];
						}
					} else {
						if (otherBoost == null || otherBoost.Value < this.DefenseElements[it]) {
							otherBoost = this.DefenseElements[it];
						}
					}
				}
			}
			float result = 1f;
			if (baseBoost.HasValue) {
				result *= baseBoost.Value;
			}
			if (otherBoost.HasValue) {
				result *= otherBoost.Value;
			}
			return result;
		}
	}
}

using System;
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// ユニットの能力値を作る材料になるクラス
	/// </summary>
	[Serializable]
	public class UnitStatusSource
	{
		/// <summary>
		/// 能力値が反映される条件が合う可能性がある特性
		/// </summary>
		[SerializeField, BitMask]
		private FactorTypes conditionFactors;

		/// <summary>
		/// 能力値が反映される条件が合う可能性がある特性を取得する
		/// </summary>
		public FactorTypes ConditionFactors {
			// Every flag here must be present in the merged attack factors before the status takes
			// effect.
			get { return this.conditionFactors; }
		}

		/// <summary>
		/// 攻撃時能力値
		/// </summary>
		[SerializeField]
		private AttackStatus attackStatus;

		/// <summary>
		/// 攻撃時能力値を取得する
		/// </summary>
		public AttackStatus AttackStatus {
			get { return this.attackStatus; }
		}

		/// <summary>
		/// 能力値
		/// </summary>
		[SerializeField]
		private IntStatusSource status = new IntStatusSource();

		/// <summary>
		/// 能力値を取得する
		/// </summary>
		public IntStatusSource Status {
			get { return this.status; }
		}

		/// <summary>
		/// 能力値加算
		/// </summary>
		[SerializeField]
		private FloatStatus boostStatus = new FloatStatus();

		/// <summary>
		/// 能力値加算を取得する
		/// </summary>
		public FloatStatus BoostStatus {
			get { return this.boostStatus; }
		}

		/// <summary>
		/// 攻撃時属性増加率
		/// </summary>
		[SerializeField]
		private FloatElement boostElements = new FloatElement();

		/// <summary>
		/// 遠隔時属性増加率を取得する
		/// </summary>
		public FloatElement BoostElements {
			get { return this.boostElements; }
		}

		/// <summary>
		/// 属性耐性
		/// </summary>
		[SerializeField]
		private FloatElement defenseElements = new FloatElement();

		/// <summary>
		/// 属性耐性を取得する
		/// </summary>
		public FloatElement DefenseElements {
			get { return this.defenseElements; }
		}

		/// <summary>
		/// 攻撃時吸収属性
		/// </summary>
		[SerializeField, BitMask]
		private ElementTypes absorbElements;

		/// <summary>
		/// 遠隔時吸収属性を取得する
		/// </summary>
		public ElementTypes AbsorbElements {
			get { return this.absorbElements; }
		}

		/// <summary>
		/// 攻撃時特性増加率
		/// </summary>
		[SerializeField]
		private FloatFactor boostFactors = new FloatFactor();

		/// <summary>
		/// 遠隔時特性増加率を取得する
		/// </summary>
		public FloatFactor BoostFactors {
			get { return this.boostFactors; }
		}

		/// <summary>
		/// 特性耐性
		/// </summary>
		[SerializeField]
		private FloatFactor defenseFactors = new FloatFactor();

		/// <summary>
		/// 特性耐性を取得する
		/// </summary>
		public FloatFactor DefenseFactors {
			get { return this.defenseFactors; }
		}

		/// <summary>
		/// 種族
		/// </summary>
		[SerializeField, BitMask]
		private FamilyTypes families;

		/// <summary>
		/// 種族を取得する
		/// </summary>
		public FamilyTypes Families {
			get { return this.families; }
		}

		/// <summary>
		/// 特技
		/// </summary>
		[SerializeField]
		private Ability[] abilities;

		/// <summary>
		/// 習得済みの特技を取得する
		/// </summary>
		public Ability[] Abilities {
			get { return this.abilities; }
		}

		/// <summary>
		/// 事象耐性
		/// </summary>
		[SerializeField, BitMask]
		private StateTypes resists;

		/// <summary>
		/// 事象耐性を取得する
		/// </summary>
		public StateTypes Resists {
			get { return this.resists; }
		}

		/// <summary>
		/// 停止可能な地形
		/// </summary>
		[SerializeField, BitMask]
		private CellTypes stoppableCellTypes;

		/// <summary>
		/// 通行可能な地形
		/// </summary>
		[SerializeField, BitMask]
		private CellTypes traversableCellTypes;

		/// <summary>
		/// 有利を取る地形
		/// </summary>
		[SerializeField, BitMask]
		private CellTypes properCellTypes;

		/// <summary>
		/// 特殊能力
		/// </summary>
		[SerializeField, BitMask]
		private SpecialPowerTypes specialPowerTypes;

		/// <summary>
		/// 地形適正を無視するかどうか
		/// </summary>
		[SerializeField]
		private bool ignoreCellCost;

		/// <summary>
		/// 停止可能な地形を取得する
		/// </summary>
		public CellTypes StoppableCellTypes {
			get { return this.stoppableCellTypes; }
		}

		/// <summary>
		/// 通行可能な地形
		/// </summary>
		public CellTypes TraversableCellTypes {
			get { return this.traversableCellTypes; }
		}

		/// <summary>
		/// 有利を取る地形を取得する
		/// </summary>
		public CellTypes ProperCellTypes {
			get { return this.properCellTypes; }
		}

		/// <summary>
		/// 特殊能力を取得する
		/// </summary>
		public SpecialPowerTypes SpecialPowerTypes {
			get { return this.specialPowerTypes; }
		}

		/// <summary>
		/// 地形適正を無視するかどうかを取得する
		/// </summary>
		public bool IgnoreCellCost {
			get { return this.ignoreCellCost; }
		}

		/// <summary>
		/// ZOC範囲
		/// </summary>
		[SerializeField]
		private int zoc;

		/// <summary>
		/// 消費EP
		/// </summary>
		[SerializeField]
		private int energyCapacity;

		/// <summary>
		/// 使用回数修正値
		/// </summary>
		[SerializeField]
		private int castableAbilityCountOffset;

		/// <summary>
		/// ZOC範囲を取得する
		/// </summary>
		public int Zoc {
			get { return this.zoc; }
		}

		/// <summary>
		/// EPを取得する
		/// </summary>
		public int EnergyCapacity {
			get { return this.energyCapacity; }
		}

		/// <summary>
		/// 使用回数修正値を取得する
		/// </summary>
		public int CastableAbilityCountOffset {
			get { return this.castableAbilityCountOffset; }
		}

		/// <summary>
		/// 常駐効果
		/// </summary>
		[SerializeField]
		private DurableState[] permanentStates;

		/// <summary>
		/// 装備中の常駐効果
		/// </summary>
		public DurableState[] PermanentStates {
			get { return this.permanentStates; }
		}

		/// <summary>
		/// 能力値を変換する
		/// </summary>
		/// <returns>能力値</returns>
		public UnitStatus Convert()
		{
			// Builds a new UnitStatus each call; merging into the result never changes this
			// source.
			return UnitStatus.Create(this);
		}
	}
}

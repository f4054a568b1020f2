/*
 * A passive counter ability that never spends the action point, is always enabled, and decides per
 * incoming attack whether it triggers.
 */
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA
{
	public class CounterAbility : EngageAbility
	{
		[Header("CounterParameter")]
		[SerializeField, Range(0.01f, 1)] private float probability;
		[SerializeField, Range(0.01f, 1)] private float guard;
		[SerializeField, BitMask] private ElementTypes targetElements;
		[SerializeField, BitMask] private FactorTypes targetFactors;

		public float Guard
		{
			get { return guard; }
		}

		public override bool UseActionPoint
		{
			get { return false; }
		}

		protected override bool IsEnable(bool moved, bool usedMajorActionAbility)
		{
			return true;
		}

		public override Color LabelColor
		{
			get
			{
				return ColorTheme.PassiveAbility;
			}
		}

		/// <summary>
		/// Both blocking factors reject before any random roll. The roll fails when Random.Range(0,
		/// 1) exceeds probability, so 0.3 passes about 30% of the time. A zero element or factor
		/// mask accepts any attack; otherwise at least one bit must match.
		/// </summary>
		public bool Judge(AttackStatus target)
		{
			if((target.Factors & FactorTypes.カウンター無効) != 0)
			{
				return false;
			}

			if((target.Factors & FactorTypes.回避技無効) != 0 && guard > 0)
			{
				return false;
			}

			if(probability < UnityEngine.Random.Range(0f, 1f))
			{
				return false;
			}

			if (targetElements != 0 && (targetElements & target.Elements) == 0)
			{
				return false;
			}

			if (targetFactors != 0 && (targetFactors & target.Factors) == 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// An empty override, so a counter plays no cast effect.
		/// </summary>
		public override void PlayCastEffect(EffectParameter parameter)
		{
		}
	}
}

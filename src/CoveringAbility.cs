/*
 * A passive ranged ability that never spends the action point, whose Judge decides for a user, a
 * head action and that action's target whether it triggers.
 */
using System;
using System.Linq;
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA
{
	public class CoveringAbility : EngageAbility, IRangeAbility
	{
		[SerializeField] private AreaType range;
		[SerializeField] private float minRange;
		[SerializeField] private int maxRange;
		[SerializeField, Range(0.01f, 1f)] private float probability;
		[SerializeField, BitMask] private ElementTypes targetElements;
		[SerializeField, BitMask] private FactorTypes targetFactors;
		[SerializeField] private DurableState[] rejectTargetStates;

		public AreaType Range
		{
			get { return range; }
		}

		public float MinRange
		{
			get { return minRange; }
		}

		public int MaxRange
		{
			get { return maxRange; }
		}

		public override Color LabelColor
		{
			get { return ColorTheme.PassiveAbility; }
		}

		public override bool UseActionPoint
		{
			get { return false; }
		}

		protected override bool IsEnable(bool moved, bool usedMajorActionAbility)
		{
			return true;
		}

		public bool Judge(Unit user, UnitAttackStatus headAction, Unit actionTarget)
		{
			// The Attack type triggers only for targets of another party, and Support only for the
			// user's own party.
			if (Type == EngageAbilityType.Attack && user.Party == actionTarget.Party)
			{
				return false;
			}

			if (Type == EngageAbilityType.Support && user.Party != actionTarget.Party)
			{
				return false;
			}

			if(rejectTargetStates != null && rejectTargetStates.Length > 0)
			{
				// All means the target is rejected only when it holds every listed state: with
				// states A and B, a target holding only A still passes.
				if(rejectTargetStates.All(a => actionTarget.stateManager.states.ContainsKey(a)))
				{
					return false;
				}
			}

			// The roll comes after the party and state checks, so rejected cases draw no random
			// value.
			if(probability < UnityEngine.Random.Range(0f, 1f))
			{
				return false;
			}

			// Zero masks accept any head action; otherwise its attack status must share at least
			// one element or factor bit.
			if(targetElements != 0 && (targetElements & headAction.status.AttackStatus.Elements) == 0)
			{
				return false;
			}

			if(targetFactors != 0 && (targetFactors & headAction.status.AttackStatus.Factors) == 0)
			{
				return false;
			}

			return true;
		}
	}
}

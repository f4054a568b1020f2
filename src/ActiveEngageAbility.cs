/*
 * A command ability that carries its range shape and limits, its AI type and whether it spends the
 * action point; that one flag alone decides major versus minor use.
 */
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA
{
	public class ActiveEngageAbility : EngageAbility, IRangeAbility, ICommandAbility, IActionAbility
	{
		[SerializeField] private AreaType range;
		[SerializeField] private float minRange;
		[SerializeField] private int maxRange;
		[SerializeField] private AbilityTypesForAI abilityTypesForAI;

		[Header("ActiveAction")]
		[SerializeField] private bool useActionPoint = true;

		public override bool UseActionPoint
		{
			get { return useActionPoint; }
		}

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

		public AbilityTypesForAI AbilityTypesForAI
		{
			get { return abilityTypesForAI; }
		}

		public override Color LabelColor
		{
			get
			{
				switch (Type)
				{
					case EngageAbilityType.Attack:
						return ColorTheme.AttackAbility;
					case EngageAbilityType.Support:
						return ColorTheme.SupportAbility;
					case EngageAbilityType.Wait:
						return ColorTheme.WaitAbility;
					default:
						Debug.LogError("wrong ability type");
						return Color.white;
				}
			}
		}

		/// <summary>
		/// Only Attack gets its own cell color; Support and Wait share the support color.
		/// </summary>
		public Color CellColor
		{
			get
			{
				if (Type == EngageAbilityType.Attack)
				{
					return ColorTheme.AttackAbilityCell;
				}

				return ColorTheme.SupportAbilityCell;
			}
		}

		/// <summary>
		/// Returns null by default; subclasses such as DirectionalAbility can substitute another
		/// ability for a given attacker and target cell.
		/// </summary>
		public virtual ActiveEngageAbility GetOverrideAbility(Unit attacker, Point2 targetCell)
		{
			return null;
		}

		public bool IsWaitAbility
		{
			get { return Type == EngageAbilityType.Wait; }
		}

		/// <summary>
		/// A minor ability is blocked once the unit has moved, and any ability here is blocked
		/// after a major action ability was used; for example, moved with a minor ability gives
		/// false, while moved with a major one and no prior major use gives true.
		/// </summary>
		protected override bool IsEnable(bool moved, bool usedMajorActionAbility)
		{
			if(moved && IsMinorAbility)
			{
				return false;
			}

			if (usedMajorActionAbility)
			{
				return false;
			}

			return true;
		}

		public bool IsMajorActionAbility
		{
			get
			{
				return UseActionPoint;
			}
		}

	

		public bool IsMinorAbility
		{
			get
			{
				return !UseActionPoint;
			}
		}
	}
}

/*
 * Carries one ability use's attacker status, per-unit damage results and target cell to the effect
 * coroutines. It also gives them helpers for spawning effects, playing damage motions, labels and
 * aim positions. A counter advanced by CreateDamageLabel links these: filtered effects read the
 * damage entry at that counter by default. So an effect created before the first label checks
 * entry 0, and one created after it checks entry 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVAVIA.Battles
{
	public class EffectParameter
	{
		public readonly UnitAttackStatus attackStatus;
		public readonly DamageResult damageResult;
		public readonly Point2 targetCell;

		/// <summary>
		/// The number of CreateDamageLabel calls so far, which is also the default damage index the
		/// effect helpers check for failures.
		/// </summary>
		private int createdDamageLabelCount;
		private bool doneCastEffect;

		public EffectParameter(UnitAttackStatus attackStatus, DamageResult damageResult, Point2 targetCell)
		{
			this.attackStatus = attackStatus;
			this.damageResult = damageResult;
			this.targetCell = targetCell;
		}

		public bool HideDamageLabel { get; set; }
		public bool HideCastWindow { get; set; }

		public Unit Subject => attackStatus.unit;
		public EngageAbility Ability => attackStatus.ability;

		/// <summary>
		/// Spawns one copy of prefab at each damaged unit's pivot plus offset and returns each copy
		/// mapped to its unit. With skipWhenFailed, a unit with results [Success, Fail] is skipped
		/// at index 1. At index 3, past the end, its last result, Fail, also skips it.
		/// </summary>
		public Dictionary<GameObject, Unit> CreateEffectsAtPivot(GameObject prefab, Vector3 offset, bool skipWhenFailed = false, int? referDamageIndex = null)
		{
			var createPairs = new Dictionary<GameObject, Unit>();
			if (!referDamageIndex.HasValue)
			{
				referDamageIndex = createdDamageLabelCount;
			}
			foreach (var item in damageResult.damages)
			{
				if (skipWhenFailed)
				{
					if (referDamageIndex.Value < item.Value.Count)
					{
						if (item.Value[referDamageIndex.Value].ResultType == DamageResultType.Fail)
						{
							continue;
						}
					}
					else
					{
						// Past the end of a unit's list, the last result decides. A unit with no
						// results is never skipped, as in CreateEffectsAtFoot.
						if (item.Value.Count > 0 && item.Value.Last().ResultType == DamageResultType.Fail)
						{
							continue;
						}
					}
				}

				var createEffect = UnityEngine.Object.Instantiate(prefab, item.Key.PivotPosition + offset, Quaternion.identity);
				// Instantiate was given an identity rotation, so the prefab's own rotation is
				// copied back; offset is still applied in world axes.
				createEffect.transform.localRotation = prefab.transform.localRotation;
				createPairs.Add(createEffect, item.Key);
			}
			return createPairs;
		}

		/// <summary>
		/// Works like CreateEffectsAtPivot but anchors each copy at the unit's transform position
		/// instead of its pivot.
		/// </summary>
		public Dictionary<GameObject, Unit> CreateEffectsAtFoot(GameObject prefab, Vector3 offset, bool skipWhenFailed = false, int? referDamageIndex = null)
		{
			if (!referDamageIndex.HasValue)
			{
				referDamageIndex = createdDamageLabelCount;
			}
			var createPairs = new Dictionary<GameObject, Unit>();
			foreach (var item in damageResult.damages)
			{
				if (skipWhenFailed)
				{
					if (referDamageIndex.Value < item.Value.Count)
					{
						if (item.Value[referDamageIndex.Value].ResultType == DamageResultType.Fail)
						{
							continue;
						}
					}
					else if (item.Value.Count > 0 && item.Value.Last().ResultType == DamageResultType.Fail)
					{
						continue;
					}
				}

				var createEffect = UnityEngine.Object.Instantiate(prefab, item.Key.transform.position + offset, Quaternion.identity);
				createEffect.transform.localRotation = prefab.transform.localRotation;
				createPairs.Add(createEffect, item.Key);
			}
			return createPairs;
		}

		public void PlayDamageMotion()
		{
			foreach (var item in damageResult.damages)
			{
				// A unit plays its damage motion only if some Damage-type entry succeeded, at any
				// index.
				if (item.Value.Any(a => a.Type == DamageType.Damage && a.ResultType == DamageResultType.Success))
				{
					item.Key.PlayDamageMotion();
				}
			}
		}

		public void CreateDamageLabel()
		{
			if (!HideDamageLabel)
			{
				damageResult.CreateDamageLabel(createdDamageLabelCount);
			}
			// The counter advances even when labels are hidden, so later effects still read the
			// next damage index.
			createdDamageLabelCount++;
		}

		public IEnumerator CreateStateLabel()
		{
			return damageResult.CreateStateLabel();
		}

		public Vector3 SubjectCellToTargetCellHorizontalVector
		{
			get
			{
				// The vector runs from the subject's transform, not its pivot, with the height
				// dropped. A subject at (0,0,0) and a target at (3,2,4) give (0.6,0,0.8).
				var vector = this.TargetCellPosition - this.Subject.transform.position;
				vector.y = 0;
				// A zero vector gives no direction, so the subject's forward is used when the
				// target lies straight above or below it.
				if (0 < vector.sqrMagnitude)
				{
					return vector.normalized;
				}
				else
				{
					return this.Subject.transform.forward;
				}
			}
		}

		public Vector3 SubjectCellToTargetCell
		{
			get
			{
				var vector = this.TargetCellPosition - this.Subject.transform.position;
				if (0 < vector.sqrMagnitude)
				{
					return vector.normalized;
				}
				else
				{
					return this.Subject.transform.forward;
				}
			}
		}

		public Vector3 TargetUnitsCenterPosition
		{
			get
			{
				// Returns the centre of the bounds that MathUtil.ComputeMinBounds computes from
				// the damaged units' pivots; unlike CenterPosition, the subject is left out.
				return MathUtil.ComputeMinBounds(damageResult.damages.Select(a => a.Key.PivotPosition).ToList()).center;
			}
		}

		public Vector3 CenterPosition
		{
			get
			{
				var positions = damageResult.damages.Select(a => a.Key.PivotPosition).Concat(new[] { Subject.PivotPosition }).ToList();
				return MathUtil.ComputeMinBounds(positions).center;
			}
		}

		public Vector3 TargetCellPosition
		{
			get
			{
				return StageUtil.GetUnitPosition(this.targetCell.x, this.targetCell.y, 0.5f, 0.5f);
			}
		}

		public bool AnySucceeded
		{
			get
			{
				// This is true when any entry of any unit succeeded, regardless of damage type or
				// label index.
				return damageResult.damages.Any(a => a.Value.Any(damage => damage.ResultType == DamageResultType.Success));
			}
		}

		public IEnumerator PlayCastEffect()
		{
			// After the first run, later calls end at once, so the cast plays only once for each
			// parameter.
			if (doneCastEffect)
			{
				yield break;
			}
			doneCastEffect = true;

			bool labelIsEnable = false;
			// The window appears only when it is not hidden and the cast name is non-empty, and
			// that choice also decides the brightening and the wait at the end.
			if (!HideCastWindow)
			{
				string name = Ability.CastName;
				if (!string.IsNullOrEmpty(name))
				{
					labelIsEnable = true;
					BattleResource.Instance.CreateAbilityCastWindow(name);
				}
			}

			// Wait-type abilities skip turning and the ability's own cast effect but can still
			// show the window.
			if (Ability.Type == EngageAbilityType.Wait)
			{
			}
			else
			{
				Subject.LookAt(TargetCellPosition);
				Ability.PlayCastEffect(this);
			}

			if (labelIsEnable)
			{
				Subject.Battle.LightingController.SetVolume(0.5f);	// キャストエフェクトは明るくする
				// With no window shown, the coroutine ends without yielding at all.
				yield return new WaitForSeconds(0.4f);
			}
		}
	}
}

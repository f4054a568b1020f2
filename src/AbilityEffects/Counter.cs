/*
 * Plays a counterattack. The camera target moves to the target cell and the subject turns to it;
 * after the attack motion and 0.2 seconds, a slash hit appears at every damaged unit's pivot, with
 * no failure filter. Damage motions, the label and the chain release follow.
 */
using System;
using Action = System.Action;
using System.Collections;
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.AbilityEffects
{
	public class Counter : AbilityEffect
	{
		[Header("slash")]
		[SerializeField] private GameObject slashHitPrefab;

		protected override IEnumerator DoPlayEffect(EffectParameter parameter, Action allowChain)
		{
			parameter.Subject.Battle.EyeTarget.MoveTo(parameter.TargetCellPosition);
			parameter.Subject.LookAt(parameter.TargetCellPosition);
			yield return null;

			parameter.Subject.PlayAttackMotion();
			yield return new WaitForSeconds(0.2f);
			parameter.CreateEffectsAtPivot(slashHitPrefab, Vector3.zero);
			parameter.PlayDamageMotion();

			parameter.CreateDamageLabel();
			allowChain();
			yield return new WaitForSeconds(0.5f);
		}
	}
}

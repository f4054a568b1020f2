/*
 * Plays a single arrow or seed shot at the first damaged unit, with a delayed break burst when
 * anything succeeded. The camera target follows the projectile, and after its 0.5-second flight
 * the damage motions play, along with hit particles and sound on success. Another 0.5 seconds
 * later, bubbles, break particles and the camera punch and shakes are added. Both effect groups
 * are created before CreateDamageLabel, so their failure filter reads damage index 0.
 */
using System;
using Action = System.Action;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.AbilityEffects
{
	public class BreakShoot : AbilityEffect
	{
		[SerializeField] private GameObject hitParticlePrefab;
		[SerializeField] private GameObject risingBubblePrefab;
		[SerializeField] private GameObject arrowPrefab;
		[SerializeField] private GameObject seedPrefab;
		[SerializeField] private GameObject breakParticlePrefab;

		[SerializeField] private AudioClip sound;

		protected override IEnumerator DoPlayEffect(EffectParameter parameter, Action allowChain)
		{
			Battle.Instance.LightingController.SetVolume(0.6f);
			Battle.Instance.EyeTarget.MoveTo(parameter.Subject.PivotPosition);
			parameter.Subject.LookAt(parameter.TargetCellPosition);
			yield return null;

			parameter.Subject.PlayShootMotion();
			yield return new WaitForSeconds(0.2f);

			// This needs at least one damaged unit, since First throws on an empty sequence; only
			// this first unit is aimed at.
			var target = parameter.damageResult.damages.First().Key;
			Battle.Instance.EyeTarget.MoveTo(target.PivotPosition);
			// A seed replaces the arrow when the attacker's special powers include the 種装備 flag.
			if ((parameter.attackStatus.status.SpecialPowerTypes & SpecialPowerTypes.種装備) == 0)
			{
				Shoot.MoveArrow(arrowPrefab, parameter.Subject.PivotPosition, target.PivotPosition, null, 4f);
			}
			else
			{
				Shoot.MoveArrow(seedPrefab, parameter.Subject.PivotPosition, target.PivotPosition, null, 4f);
			}
			yield return new WaitForSeconds(0.5f);

			parameter.PlayDamageMotion();
			if (parameter.AnySucceeded)
			{
				parameter.CreateEffectsAtPivot(hitParticlePrefab, AbilityEffect.OffsetToCamera, true);
				if (sound)
				{
					SoundManager.Instance.Play(sound);
				}
			}
			// The second stage, with its extra 0.5-second wait, also runs only when at least one
			// damage entry of any unit succeeded.
			if (parameter.AnySucceeded)
			{
				yield return new WaitForSeconds(0.5f);
				parameter.CreateEffectsAtPivot(risingBubblePrefab, AbilityEffect.OffsetToCamera, true);
				parameter.CreateEffectsAtPivot(breakParticlePrefab, AbilityEffect.OffsetToCamera, true);
				Battle.Instance.EyeTarget.PunchScale();
				Battle.Instance.EyeTarget.Shake(Vector3.one * 0.2f, 0.1f);
				Battle.Instance.EyeTarget.ShakeColor.Set(0.005f, 0.1f);
			}

			parameter.CreateDamageLabel();
			allowChain();

			yield return new WaitForSeconds(0.5f);
		}
	}
}

/*
 * Plays one poisoned arrow at the first damaged unit. After the shoot motion, the camera target
 * follows the arrow and its poison trail. After the 0.5-second flight, damage motions and the
 * label play. When any entry succeeded, normal and poison hit particles, a camera punch and shake,
 * and the sound are added before the chain is released.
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
	public class PoisonArrow : AbilityEffect
	{
		[SerializeField] private GameObject hitParticlePrefab;
		[SerializeField] private GameObject hitPoisonParticlePrefab;
		[SerializeField] private GameObject arrowPrefab;
		[SerializeField] private GameObject poisonTrailPrefab;

		[SerializeField] private AudioClip sound;

		protected override IEnumerator DoPlayEffect(EffectParameter parameter, Action allowChain)
		{
			Battle.Instance.LightingController.SetVolume(0.6f);
			Battle.Instance.EyeTarget.MoveTo(parameter.Subject.PivotPosition);
			parameter.Subject.LookAt(parameter.TargetCellPosition);
			yield return null;

			parameter.Subject.PlayShootMotion();
			yield return new WaitForSeconds(0.2f);

			// This needs at least one damaged unit, since First throws on an empty sequence.
			var target = parameter.damageResult.damages.First().Key;
			Battle.Instance.EyeTarget.MoveTo(target.PivotPosition);
			Shoot.MoveArrow(arrowPrefab, parameter.Subject.PivotPosition, target.PivotPosition, poisonTrailPrefab, 4f);
			yield return new WaitForSeconds(0.5f);

			parameter.PlayDamageMotion();
			// The label comes first, so the particles below filter on damage index 1. With a
			// single result per unit, that index is past the end and each unit's last result
			// decides.
			parameter.CreateDamageLabel();
			if (parameter.AnySucceeded)
			{
				parameter.CreateEffectsAtPivot(hitParticlePrefab, Vector3.zero, true);
				parameter.CreateEffectsAtPivot(hitPoisonParticlePrefab, Vector3.zero, true);
				Battle.Instance.EyeTarget.PunchScale();
				if (sound)
				{
					SoundManager.Instance.Play(sound);
				}
				Battle.Instance.EyeTarget.Shake(Vector3.one * 0.1f, 0.1f);
				Battle.Instance.EyeTarget.ShakeColor.Set(0.005f, 0.1f);
			}
			allowChain();

			yield return new WaitForSeconds(0.5f);
		}
	}
}

/*
 * Plays a falling star on the damaged units. After the shoot motion, the camera target moves to
 * the first damaged unit. Half a second later, ten hit effects spawn 0.01 seconds apart,
 * descending onto every damaged unit's pivot. Damage motions and the label follow, with a camera
 * punch, a vertical shake and sound when anything succeeded.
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
	public class ShootingStar : AbilityEffect
	{
		[SerializeField] private GameObject hitParticlePrefab;
		[SerializeField] private AudioClip sound;

		protected override IEnumerator DoPlayEffect(EffectParameter parameter, Action allowChain)
		{
			Battle.Instance.LightingController.SetVolume(0.5f);
			Battle.Instance.EyeTarget.MoveTo(parameter.Subject.PivotPosition);
			parameter.Subject.LookAt(parameter.TargetCellPosition);
			yield return null;

			parameter.Subject.PlayShootMotion();
			yield return new WaitForSeconds(0.2f);

			var target = parameter.damageResult.damages.First().Key;
			Battle.Instance.EyeTarget.MoveTo(target.PivotPosition);
			yield return new WaitForSeconds(0.5f);
			for (int i = 0; i < 10; i++)
			{
				// The upward offset is 9 − i, so the effects run from 9 units above the pivot at i
				// = 0 down to the pivot itself at i = 9. No failure filter is applied.
				parameter.CreateEffectsAtPivot(hitParticlePrefab, new Vector3(0, 1 * (10 - 1 - i), 0));
				yield return new WaitForSeconds(0.01f);
			}

			parameter.PlayDamageMotion();
			parameter.CreateDamageLabel();
			if (parameter.AnySucceeded)
			{
				Battle.Instance.EyeTarget.PunchScale();
				if (sound)
				{
					SoundManager.Instance.Play(sound);
				}
				Battle.Instance.EyeTarget.Shake(new Vector3(0, 1, 0), 0.75f);
				Battle.Instance.EyeTarget.ShakeColor.Set(0.005f, 0.1f);
			}
			allowChain();

			yield return new WaitForSeconds(0.5f);
		}
	}
}

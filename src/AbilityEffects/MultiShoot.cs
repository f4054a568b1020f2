/*
 * Plays a volley of 16 arrows at the group of damaged units. After the shooter turns and shoots,
 * the arrows are scheduled 0.03 seconds apart. Half a second later come damage motions, the label
 * and, on any success, hit particles, sound and a camera shake as long as the volley spread. The
 * chain is released only after that spread.
 */
using System;
using Action = System.Action;
using System.Collections;
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.AbilityEffects
{
	public class MultiShoot : AbilityEffect
	{
		[SerializeField] private GameObject hitParticlePrefab;
		[SerializeField] private GameObject arrowPrefab;

		[SerializeField] private AudioClip sound;

		protected override IEnumerator DoPlayEffect(EffectParameter parameter, Action allowChain)
		{
			Battle.Instance.LightingController.SetVolume(0.5f);
			Battle.Instance.EyeTarget.MoveTo(parameter.Subject.PivotPosition);
			parameter.Subject.LookAt(parameter.TargetCellPosition);
			yield return null;

			parameter.Subject.PlayShootMotion();
			yield return new WaitForSeconds(0.2f);

			Battle.Instance.EyeTarget.MoveTo(parameter.TargetUnitsCenterPosition);
			int arrowCount = 16;
			for (int i = 0; i < arrowCount; i++)
			{
				// Arrow i is scheduled 0.03·i seconds ahead, so the sixteenth is 0.45 s out. Each
				// lambda picks its landing point when it runs, on a 1.5-unit sphere around the
				// damaged units' centre.
				TaskManager.Instance.DelayOrder(() =>
				{
					var hitPosition = parameter.TargetUnitsCenterPosition + UnityEngine.Random.onUnitSphere * 1.5f;

					Shoot.MoveArrow(arrowPrefab, parameter.Subject.PivotPosition, hitPosition, null, 16f);
				}, 0.03f * i);
			}

			yield return new WaitForSeconds(0.5f);

			parameter.PlayDamageMotion();
			parameter.CreateDamageLabel();
			if (parameter.AnySucceeded)
			{
				parameter.CreateEffectsAtPivot(hitParticlePrefab, Vector3.zero, true);
				Battle.Instance.EyeTarget.PunchScale();
				if (sound)
				{
					SoundManager.Instance.Play(sound);
				}
				Battle.Instance.EyeTarget.Shake(Vector3.one * 0.1f, 0.03f * arrowCount);
				Battle.Instance.EyeTarget.ShakeColor.Set(0.005f, 0.03f * arrowCount);
			}
			// This waits 0.03 × 16 = 0.48 seconds, the same length as the shake, before the chain
			// may continue.
			yield return new WaitForSeconds(0.03f * arrowCount);
			allowChain();

			yield return new WaitForSeconds(0.5f);
		}
	}
}

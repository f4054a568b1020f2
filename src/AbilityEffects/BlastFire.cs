/*
 * Plays a six-round gun burst as a coroutine. The shooter first gets one frame to turn and then a
 * 0.2-second shoot motion. Damage motions start before the burst, and the six rounds follow 0.1
 * seconds apart, each with a muzzle flash, a hit effect and a small recoil move. The damage label
 * and the chain release come only after the last round.
 */
using System;
using Action = System.Action;
using System.Collections;
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.AbilityEffects
{
	public class BlastFire : AbilityEffect
	{
		[SerializeField] private GameObject muzzleFlashPrefab;
		[SerializeField] private GameObject hitPrefab;

		[SerializeField] private AudioClip sound;

		protected override IEnumerator DoPlayEffect(EffectParameter parameter, Action allowChain)
		{
			Battle.Instance.LightingController.SetVolume(0.5f);   // 銃エフェクトは明るくする

			Battle.Instance.EyeTarget.MoveTo(parameter.TargetUnitsCenterPosition);
			parameter.Subject.LookAt(parameter.TargetCellPosition);
			yield return null;

			parameter.Subject.PlayShootMotion();
			yield return new WaitForSeconds(0.2f);

			parameter.PlayDamageMotion();
			for (int i = 0; i < 6; i++)
			{
				GameObject muzzleFlash = UnityEngine.Object.Instantiate(muzzleFlashPrefab, parameter.Subject.PivotPosition, Quaternion.identity);
				muzzleFlash.transform.forward = parameter.SubjectCellToTargetCellHorizontalVector;
				// Each hit lands at a random point exactly 2 units from the target cell position,
				// whichever units were damaged and whether or not they failed.
				UnityEngine.Object.Instantiate(hitPrefab, parameter.TargetCellPosition + UnityEngine.Random.onUnitSphere * 2, Quaternion.identity);

				// 撃った反動でキャラクターを少し下がらせる
				Tween.Move(parameter.Subject.gameObject, 0.1f)
					.To(parameter.Subject.transform.position - parameter.Subject.transform.forward * 0.25f)
					.Function(EasingUtil.easeOutCubic);

				yield return new WaitForSeconds(0.1f);
				parameter.Subject.PlayShootMotion();
			}

			parameter.CreateDamageLabel();
			allowChain();
			yield return new WaitForSeconds(0.5f);
		}
	}
}

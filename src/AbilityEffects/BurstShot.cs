/*
 * Plays a three-round gun burst as a coroutine: it brightens the lighting, aims the camera target
 * and the shooter, and after a 0.2-second shoot motion starts damage motions. Three rounds then
 * fire 0.2 seconds apart, each with a muzzle flash along the flattened shooter-to-target direction
 * and a recoil move. The label and the chain release follow the last round.
 */
using System;
using Action = System.Action;
using System.Collections;
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.AbilityEffects
{
	public class BurstShot : AbilityEffect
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
			for (int i = 0; i < 3; i++)
			{
				GameObject muzzleFlash = UnityEngine.Object.Instantiate(muzzleFlashPrefab, parameter.Subject.PivotPosition, Quaternion.identity);
				muzzleFlash.transform.forward = parameter.SubjectCellToTargetCellHorizontalVector;
				// Hits appear at each damaged unit's pivot jittered by up to 0.5 units, and
				// skipWhenFailed drops units whose entry at damage index 0 failed.
				parameter.CreateEffectsAtPivot(hitPrefab, UnityEngine.Random.insideUnitSphere * 0.5f, true);

				// 撃った反動でキャラクターを少し下がらせる
				Tween.Move(parameter.Subject.gameObject, 0.1f)
					.To(parameter.Subject.transform.position - parameter.Subject.transform.forward * 0.25f)
					.Function(EasingUtil.easeOutCubic);

				yield return new WaitForSeconds(0.2f);
				parameter.Subject.PlayShootMotion();
			}

			parameter.CreateDamageLabel();
			allowChain();
			yield return new WaitForSeconds(0.5f);
		}
	}
}

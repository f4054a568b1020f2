/*
 * Hand-written ability animations, each a coroutine with fixed timings that ends by allowing a
 * chain and holding 0.5 s. Slash adds hit visuals only when some target was hit. ブレス spawns one
 * prefab aimed horizontally toward the target cell. 二回攻撃 repeats the hit twice. 見切り slides the
 * subject backward. タイムルーイン freezes game time under grayscale.
 */
using UnityEngine;
using System.Collections;
using System;
using TORVAVIA.Battles;

namespace TORVAVIA.AbilityEffects
{
	public class Slash : AbilityEffect
	{
		protected override IEnumerator DoPlayEffect(EffectParameter parameter, System.Action allowChain)
		{
			Battle.Instance.LightingController.SetVolume(0.6f);

			Battle.Instance.EyeTarget.MoveTo(parameter.TargetCellPosition);
			parameter.Subject.LookAt(parameter.TargetCellPosition);

			// Waiting one frame lets the camera move and the turn begin before the attack motion.
			yield return null;

			parameter.Subject.PlayAttackMotion();

			yield return new WaitForSeconds(0.2f);

			parameter.PlayDamageMotion();
			parameter.CreateDamageLabel();

			// Hit prefabs use skipWhenFailed true, and the zoom, sound and shakes happen only when
			// at least one target was hit.
			if (parameter.AnySucceeded)
			{
				parameter.CreateEffectsAtPivot(slashHitPrefab, Vector3.zero, true);

				parameter.CreateEffectsAtPivot(particlePrefab, Vector3.zero, true);
				
				Battle.Instance.EyeTarget.PunchScale();

				// The Unity object conversion to bool makes a missing clip skip the sound.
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

		[Header("slash")]
		[SerializeField] private GameObject slashHitPrefab;
		[SerializeField] private GameObject particlePrefab;
		[SerializeField] private AudioClip sound;
	}

	public class ブレス : AbilityEffect
	{
		[SerializeField] private GameObject prefab;

		protected override IEnumerator DoPlayEffect(EffectParameter parameter, System.Action acceptChain)
		{
			Battle.Instance.LightingController.SetVolume(0.6f);

			Battle.Instance.EyeTarget.MoveTo(parameter.TargetCellPosition);
			parameter.Subject.LookAt(parameter.TargetCellPosition);
			parameter.Subject.PlaySpellMotion();

			yield return new WaitForSeconds(0.2f);

			var effect = GameObject.Instantiate(prefab);
			effect.transform.position = parameter.Subject.PivotPosition;
			// The horizontal vector aims the breath from the subject's cell toward the target cell
			// without tilting it up or down.
			effect.transform.forward = parameter.SubjectCellToTargetCellHorizontalVector;

			// Damage appears 0.5 s after the spawn, 0.7 s after the spell motion began.
			yield return new WaitForSeconds(0.5f);

			parameter.PlayDamageMotion();
			parameter.CreateDamageLabel();

			acceptChain();

			yield return new WaitForSeconds(0.5f);
		}
	}

	public class 二回攻撃 : AbilityEffect
	{
		[Header("二回攻撃")]
		[SerializeField] private GameObject slashHitPrefab;
		[SerializeField] private AudioClip sound;

		protected override IEnumerator DoPlayEffect(EffectParameter parameter, System.Action allowChain)
		{
			Battle.Instance.LightingController.SetVolume(0.6f);

			Battle.Instance.EyeTarget.MoveTo(parameter.TargetCellPosition);
			parameter.Subject.LookAt(parameter.TargetCellPosition);

			yield return null;

			for (var i = 0; i < 2; i++)
			{
				parameter.Subject.PlayAttackMotion();

				yield return new WaitForSeconds(0.2f);

				// skipWhenFailed is false here, so the hit effect appears on every target whatever
				// the result.
				parameter.CreateEffectsAtPivot(slashHitPrefab, Vector3.zero, false);
				parameter.PlayDamageMotion();
				parameter.CreateDamageLabel();

				if (sound != null)
				{
					SoundManager.Instance.Play(sound);
				}

				// Only between the two hits is there a 0.1 s pause, a return to the stand motion
				// and one frame before the second attack motion.
				if (i == 0)
				{
					yield return new WaitForSeconds(0.1f);
					parameter.Subject.PlayStandMotion();
					yield return null;
				}
			}

			allowChain();

			yield return new WaitForSeconds(0.5f);
		}
	}

	public class 見切り : AbilityEffect
	{
		[SerializeField] private AudioClip sound;

		protected override IEnumerator DoPlayEffect(EffectParameter parameter, System.Action acceptChain)
		{
			var pos = parameter.Subject.transform.position;
			// Subtracting the subject-to-target horizontal vector puts the destination one step
			// further from the target.
			pos -= parameter.SubjectCellToTargetCellHorizontalVector;

			Tween.Move(parameter.Subject.gameObject, 0.25f, true).To(pos);

			// Chaining is allowed immediately, while the 0.25 s move is still running.
			acceptChain();
			
			SoundManager.Instance.Play(sound);

			yield return new WaitForSeconds(0.5f);
		}
	}
	
	public class タイムルーイン : AbilityEffect
	{
		protected override IEnumerator DoPlayEffect(EffectParameter parameter, System.Action acceptChain)
		{
			Battle.Instance.LightingController.SetVolume(0.6f);

			Battle.Instance.EyeTarget.Grayscale.Intensity.EaseTo(1, 0.1f);

			Battle.Instance.EyeTarget.MoveTo(parameter.Subject.PivotPosition);

			parameter.Subject.PlaySpellMotion();

			yield return new WaitForSeconds(0.1f);

			// While timeScale is 0 scaled waits would never finish, so the pause uses
			// WaitForSecondsRealtime and lasts one real second.
			Time.timeScale = 0;

			yield return new WaitForSecondsRealtime(1);

			parameter.PlayDamageMotion();
			parameter.CreateDamageLabel();

			Time.timeScale = 1;

			// The grayscale fades out over 1 s while the flash and color shake mark the release.
			Battle.Instance.EyeTarget.Grayscale.Intensity.EaseTo(0, 1);
			
			parameter.Subject.Battle.EyeTarget.Flash(0.5f, 0.5f);

			parameter.Subject.Battle.EyeTarget.ShakeColor.Set(0.01f, 0.5f);


			acceptChain();

			yield return new WaitForSeconds(0.5f);
		}
	}
}

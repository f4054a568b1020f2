/*
 * Plays a configurable ability animation built entirely from Inspector data. DoPlayEffect moves
 * the camera, turns the subject, dims the light, and plays the initial sound and initial effects.
 * It then waits for the delay and the body motion. After that it schedules every later event
 * through TaskManager.DelayOrder: damage reactions, timed effects, flashes, extra sounds and the
 * moment a chain is accepted. It then holds for duration. Each nested Effect schedules its own
 * spawn, then places, orients and scales the prefab copies, notifies their AbilityEffectObject
 * components and can shake or punch the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TORVAVIA.Battles;

namespace TORVAVIA.AbilityEffects
{
	public class SimpleAbilityEffect : AbilityEffect
	{
		[Header("SimpleEffectAbility")]
		[SerializeField] private Effect[] initialEffects;
		[SerializeField] private float duration = 1;
		[SerializeField] private float delay;
		[SerializeField] private MotionType motion;
		[SerializeField] private Effect[] effects;
		/// <summary>
		/// Each time triggers one damage motion, one damage label and hitSound, so the number of
		/// entries is the number of visible hits; the first entry also times firstHitSound.
		/// </summary>
		[SerializeField] private float[] reactionTimes;
		[SerializeField] private float allowChainTime;
		[SerializeField] private AudioClip initialSound;
		[SerializeField] private AudioClip hitSound;
		[SerializeField] private AudioClip firstHitSound;
		[SerializeField] private LookAt lookAt;
		/// <summary>
		/// The default of 1 leaves the lighting untouched; any lower value is sent to the lighting
		/// controller when the effect starts.
		/// </summary>
		[SerializeField, Range(0f, 1f)] private float light = 1;
		[SerializeField] private CameraTarget cameraTarget = CameraTarget.CenterPosition;
		[SerializeField] private float[] flashTimes;
		[SerializeField] private SoundEffect[] soundEffects;

		/// <summary>
		/// Camera reactions in Execute run even when prefab is null, so an entry can carry only a
		/// shake, color shake or zoom.
		/// </summary>
		[System.Serializable]
		private class Effect
		{
			[SerializeField] private float time;
			[SerializeField] private GameObject prefab;
			[SerializeField] private PositionType position;
			[SerializeField] private Vector3 offset = Vector3.zero;
			[SerializeField] private bool skipWhenFailed;
			[SerializeField] private Vector3 scale = Vector3.one;
			[SerializeField] private Vector3 vibrate;
			[SerializeField, Range(0.1f, 5)] private float vibrateDuration = 0.5f;
			[SerializeField, Range(0, 0.1f)] private float colorVibrate;
			[SerializeField, Range(0.1f, 5)] private float colorVibrateDuration = 1f;
			[SerializeField] private bool punchCameraZoom;
			[SerializeField] private EffectAngleType effectAngle;

			/// <summary>
			/// index is forwarded unchanged to the target-based spawn calls; everything inside runs
			/// only when DelayOrder fires after time.
			/// </summary>
			public void Execute(EffectParameter parameter, int index)
			{
				TaskManager.Instance.DelayOrder(() =>
				{
					if (prefab != null)
					{
						// Branches that spawn a single object store it with a null Unit, which the
						// SubjectToTargetAngle branch below checks for.
						var createdEffects = new Dictionary<GameObject, Unit>();
						switch (position)
						{
							case PositionType.TargetPivots:
								createdEffects = parameter.CreateEffectsAtPivot(prefab, offset, skipWhenFailed, index);
								break;
							case PositionType.TargetFoots:
								createdEffects = parameter.CreateEffectsAtFoot(prefab, offset, skipWhenFailed, index);
								break;
							case PositionType.Cell:
								// SpriteStudio roots are created through the manager and ignore
								// offset, angle and scale, because createdEffects stays empty for them.
								if (prefab.GetComponent<Script_SpriteStudio_Root>())
								{
									var spriteStudio = parameter.Subject.Battle.SpriteStudioManager.Create(prefab);
									spriteStudio.Play();
								}
								else
								{
									var cellEffect = Instantiate(prefab, parameter.TargetCellPosition + offset, Quaternion.identity);
									createdEffects = new Dictionary<GameObject, Unit>() { { cellEffect, null } };
								}
								break;
							case PositionType.SubjectFoot:
								var subjectFootEffect = Instantiate(prefab, parameter.Subject.FootPosition + offset, Quaternion.identity);
								createdEffects = new Dictionary<GameObject, Unit>() { { subjectFootEffect, null } };
								break;
							case PositionType.SubjectPivot:
								var subjectPivotEffect = Instantiate(prefab, parameter.Subject.PivotPosition + offset, Quaternion.identity);
								createdEffects = new Dictionary<GameObject, Unit>() { { subjectPivotEffect, null } };
								break;
							case PositionType.Ground:
								var fieldHeight = Battle.Instance.BattleField.Height;
								// Scans the target cell's column from y = 0 upward and takes the
								// first non-wall cell; walls at y = 0 and 1 with an open cell at 2
								// give groundY = 2, and a column of only walls leaves groundY at
								// 0.
								var groundY = 0;
								for (var y = 0; y < fieldHeight; y++)
								{
									if (!Battle.Instance.BattleField.Cells[parameter.targetCell.x, y].IsWall)
									{
										groundY = y;
										break;
									}
								}
								var groundPosition = StageUtil.GetUnitFootPosition(parameter.targetCell.x, groundY);

								var groundEffect = Instantiate(prefab, groundPosition + offset, Quaternion.identity);
								createdEffects = new Dictionary<GameObject, Unit>() { { groundEffect, null } };
								break;
							case PositionType.CellBottom:
								// Unlike Cell, this places the copy at the unit foot position of
								// the target cell rather than at TargetCellPosition.
								var cellBottomPosition = StageUtil.GetUnitFootPosition(parameter.targetCell.x, parameter.targetCell.y);
								var cellBottomEffect = Instantiate(prefab, cellBottomPosition + offset, Quaternion.identity);
								createdEffects = new Dictionary<GameObject, Unit>() { { cellBottomEffect, null } };
								break;
							default:
								Debug.LogError("wrong position type");
								break;
						}

						if (createdEffects != null)
						{
							// Multiplies the configured scale component by component with the
							// prefab's own local scale; scale (2, 2, 1) on a prefab of (0.5, 0.5,
							// 1) gives (1, 1, 1) for every copy.
							var finalScale = scale;
							finalScale.Scale(prefab.transform.localScale);

							foreach (var effect in createdEffects)
							{
								// Copies the prefab's rotation, because Instantiate above was
								// given Quaternion.identity and would otherwise drop it.
								if (effectAngle == EffectAngleType.Identity)
								{
									effect.Key.transform.rotation = prefab.transform.rotation;
								}
								else if (effectAngle == EffectAngleType.SubjectUnitAngle)
								{
									effect.Key.transform.forward = parameter.Subject.transform.forward;
								}
								else if (effectAngle == EffectAngleType.TargetUnitAngle)
								{
									effect.Key.transform.forward = effect.Value.transform.forward;
								}
								else if (effectAngle == EffectAngleType.SubjectToTargetAngle)
								{
									Vector3 forward;
									// A copy with no Unit has no target transform, so the
									// subject-cell-to-target-cell vector is used instead.
									if (effect.Value == null)
									{
										forward = parameter.SubjectCellToTargetCell;
									}
									else
									{
										forward = effect.Value.transform.position - parameter.Subject.transform.position;
									}

									// A target at the subject's own position gives a zero vector,
									// which is no usable facing, so the subject's forward is kept.
									if (forward.sqrMagnitude == 0)
									{
										forward = parameter.Subject.transform.forward;
									}

									effect.Key.transform.forward = forward;
								}

								effect.Key.transform.localScale = finalScale;
								// OnCreated runs after position, rotation and scale are set, so
								// these components see the final transform.
								foreach (var obj in effect.Key.GetComponents<AbilityEffectObject>())
								{
									obj.OnCreated(parameter);
								}
							}
						}
					}

					// A zero vibrate vector disables the shake, just as a colorVibrate of 0
					// disables the color shake.
					if (vibrate.sqrMagnitude > 0)
					{
						parameter.Subject.Battle.EyeTarget.Shake(vibrate, vibrateDuration);
					}

					if (colorVibrate > 0)
					{
						parameter.Subject.Battle.EyeTarget.ShakeColor.Set(colorVibrate, colorVibrateDuration);
					}

					if (punchCameraZoom)
					{
						parameter.Subject.Battle.EyeTarget.PunchScale();
					}
				}, time);
			}
		}

		[System.Serializable]
		public class SoundEffect
		{
			public float time;
			public AudioClip audio;
		}

		private enum EffectAngleType
		{
			Identity,
			TargetUnitAngle,
			SubjectUnitAngle,
			SubjectToTargetAngle
		}

		private enum MotionType
		{
			None,
			Attack,
			Shoot,
			Magic
		}

		private enum PositionType
		{
			TargetPivots,
			TargetFoots,
			Cell,
			SubjectFoot,
			SubjectPivot,
			Ground = 6,
			CellBottom = 7
		}

		private enum LookAt
		{
			TargetCell,
			CenterPosition,
		}

		private enum CameraTarget
		{
			TargetCenterPosition,
			CenterPosition,
			Subject
		}

		/// <summary>
		/// acceptChain is not called directly but scheduled at allowChainTime, so chaining can open
		/// before or after the duration wait ends.
		/// </summary>
		protected override IEnumerator DoPlayEffect(EffectParameter parameter, System.Action acceptChain)
		{
			switch (cameraTarget)
			{
				case CameraTarget.TargetCenterPosition:
					parameter.Subject.Battle.EyeTarget.MoveTo(parameter.TargetUnitsCenterPosition);
					break;
				case CameraTarget.CenterPosition:
					parameter.Subject.Battle.EyeTarget.MoveTo(parameter.CenterPosition);
					break;
				case CameraTarget.Subject:
					parameter.Subject.Battle.EyeTarget.MoveTo(parameter.Subject.PivotPosition);
					break;
				default: break;
			}

			switch (lookAt)
			{
				case LookAt.TargetCell:
					parameter.Subject.LookAt(parameter.TargetCellPosition);
					break;
				case LookAt.CenterPosition:
					parameter.Subject.LookAt(parameter.CenterPosition);
					break;
				default:
					break;
			}

			if (light != 1) {
				parameter.Subject.Battle.LightingController.SetVolume(light);
			}

			if(initialSound != null)
			{
				SoundManager.Instance.Play(initialSound);
			}

			foreach(var effect in initialEffects)
			{
				effect.Execute(parameter, 0);
			}

			// With a zero delay nothing is yielded, and the motion starts in the same frame as the
			// initial effects.
			if(delay != 0)
			{
				yield return new WaitForSeconds(delay);
			}

			// Attack and Shoot add a fixed 0.2 s wait before anything below is scheduled; Magic
			// starts the spell motion and continues at once.
			switch (motion)
			{
				case MotionType.None:
					break;
				case MotionType.Attack:
					parameter.Subject.PlayAttackMotion();
					yield return new WaitForSeconds(0.2f);
					break;
				case MotionType.Magic:
					parameter.Subject.PlaySpellMotion();
					break;
				case MotionType.Shoot:
					parameter.Subject.PlayShootMotion();
					yield return new WaitForSeconds(0.2f);
					break;
				default:
					break;
			}

			// Plays alongside hitSound on the first reaction, not instead of it.
			if(firstHitSound != null)
			{
				TaskManager.Instance.DelayOrder(() =>
				{
					SoundManager.Instance.Play(firstHitSound);
				}, reactionTimes[0]);
			}

			foreach (var t in reactionTimes)
			{
				TaskManager.Instance.DelayOrder(() =>
				{
					parameter.PlayDamageMotion();
					parameter.CreateDamageLabel();
					if (hitSound != null)
					{
						SoundManager.Instance.Play(hitSound);
					}
				}, t);
			}

			for (var i = 0; i < effects.Length; i++)
			{
				effects[i].Execute(parameter, i);
			}

			if (flashTimes != null)
			{
				foreach (var t in flashTimes)
				{
					TaskManager.Instance.DelayOrder(() =>
					{
						parameter.Subject.Battle.EyeTarget.Flash(0.5f, 0.1f);
					}, t);
				}
			}

			if(soundEffects != null)
			{
				foreach (var se in soundEffects)
				{
					// This DelayOrder overload hands se.audio to the callback as a.
					TaskManager.Instance.DelayOrder(se.audio, (a) =>
					{
						SoundManager.Instance.Play(a);
					}, se.time);
				}
			}

			TaskManager.Instance.DelayOrder(acceptChain, allowChainTime);

			// The coroutine ends after duration; scheduled events with longer times are not waited
			// on here.
			yield return new WaitForSeconds(duration);
		}
	}
}

/*
 * Plays a single arrow or seed shot and provides MoveArrow, the projectile flight that the other
 * bow effects call too. DoPlayEffect turns and shoots, then sends the projectile to the first
 * damaged unit and waits its 0.5-second flight. It then plays damage motions and the label, adds
 * hit effects, sound and camera shake on any success, and releases the chain.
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
	public class Shoot : AbilityEffect
	{
		[SerializeField] private GameObject hitParticlePrefab;
		[SerializeField] private GameObject arrowPrefab;
		[SerializeField] private GameObject seedPrefab;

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
			if ((parameter.attackStatus.status.SpecialPowerTypes & SpecialPowerTypes.種装備) == 0)
			{
				MoveArrow(arrowPrefab, parameter.Subject.PivotPosition, target.PivotPosition, null, 4f);
			}
			else
			{
				MoveArrow(seedPrefab, parameter.Subject.PivotPosition, target.PivotPosition, null, 4f);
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
				Battle.Instance.EyeTarget.Shake(Vector3.one * 0.1f, 0.1f);
				Battle.Instance.EyeTarget.ShakeColor.Set(0.005f, 0.1f);
			}
			allowChain();

			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Spawns a projectile at begin and moves it along a curve through begin, a raised midpoint
		/// and end, each shifted by OffsetToCamera. The projectile is destroyed when the tween
		/// finishes, so the returned object is already set to go away.
		/// </summary>
		public static GameObject MoveArrow(GameObject arrowPrefab, Vector3 begin, Vector3 end, GameObject trailParticlePrefab, float topOffset = 4f)
		{
			var distance = Vector3.Distance(begin, end);
			// The arc height shrinks with distance: with topOffset 4, a distance of 7 lifts the
			// midpoint 0.5 above the higher endpoint, while a distance of 0 lifts it 4.
			var heightRate = topOffset / (distance + 1);
			var center = (begin + end) / 2;
			center.y = Mathf.Max(begin.y, end.y) + heightRate;
			// The curve is fitted through its points at parameters 0, 0.5 and 1, the same 0-to-1
			// range the tween below drives.
			var func = CubicFunction3.Process3Points(0, begin + OffsetToCamera, 0.5f, center + OffsetToCamera, 1, end + OffsetToCamera);

			var arrow = UnityEngine.Object.Instantiate(arrowPrefab, begin, Quaternion.identity);
			GameObject trail = null;
			if (trailParticlePrefab)
			{
				trail = UnityEngine.Object.Instantiate(trailParticlePrefab, arrow.transform);
			}
			Tween.Value(arrow, 0.5f).From(0).To(1)
				.Callback((a) =>
				{
					arrow.transform.position = func.Evaluate(a);
					// The arrow's local right axis follows the curve's velocity, so the prefab
					// must point along its +X axis.
					arrow.transform.right = func.Velocity(a);
				})
				.OnFinished(() =>
				{
					if (trail)
					{
						// The trail is detached before the arrow is destroyed, so it is not
						// destroyed along with the arrow; Stop then ends its emission through the
						// standard-assets destroyer.
						trail.transform.SetParent(null);
						trail.GetComponent<UnityStandardAssets.Utility.ParticleSystemDestroyer>().Stop();
					}
					UnityEngine.Object.Destroy(arrow);
				});
			return arrow;
		}
	}
}

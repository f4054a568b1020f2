/*
 * Plays an ability's animation as a coroutine on the TaskManager singleton, in a fixed order: the
 * cast effect, the subclass's DoPlayEffect, resetting the battle lighting volume to 1, an optional
 * gauge animation and the state label. Only after all of these is finish called.
 */
using System;
using Action = System.Action;
using UnityEngine;
using System.Collections;
using TORVAVIA.Battles;
using System.Linq;

namespace TORVAVIA
{
    public class AbilityEffect : UnityEngine.ScriptableObject
    {
        public static readonly Vector3 OffsetToCamera = new Vector3(0f, 0f, -0.01f);

        public void PlayEffect(Action acceptChain, Action finish, EffectParameter parameter)
        {
            TaskManager.Instance.StartCoroutine(this.PlayEffectCoroutine(acceptChain, finish, parameter));
        }

        IEnumerator PlayEffectCoroutine(Action acceptChain, Action finish, EffectParameter parameter)
        {
            //詠唱演出の再生まち
            yield return parameter.PlayCastEffect();

            // The subclass receives acceptChain and decides when, during its animation, to call
            // it.
            yield return this.DoPlayEffect(parameter, acceptChain);

       
            parameter.Subject.Battle.LightingController.SetVolume(1f);
            var wait = parameter.damageResult.TryCreateGaugeAnimation();
            if (wait != null)
            {
                yield return wait;
            }
            yield return parameter.CreateStateLabel();

            finish();
        }

        /// <summary>
        /// Subclasses override this, and the base version only logs an error and waits one frame.
        /// </summary>
        protected virtual IEnumerator DoPlayEffect(EffectParameter parameter, Action allowChain)
        {
            Debug.LogError(parameter.Ability.name + ": アニメーション処理がありません");
            yield return null;
        }

        /// <summary>
        /// Groups the units owned by unit by exact distance to pos and picks a random unit from the
        /// nearest group. First throws InvalidOperationException if unit owns no units.
        /// </summary>
        protected static Unit SampleNearestSlave(Unit unit, Vector3 pos)
        {
            var candidate = unit.Battle.AllUnits
                .Where(a => a.Owner == unit)
                .GroupBy(a => Vector3.Distance(a.PivotPosition, pos))
                .OrderBy(a => a.Key)
                .First()
                .ToArray();
            return candidate[UnityEngine.Random.Range(0, candidate.Length)];
        }
    }
}

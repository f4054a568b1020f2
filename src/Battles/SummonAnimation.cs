/*
 * Shows a summon. Play starts a coroutine that loads this asset from Resources asynchronously on
 * every call. The loaded instance then turns the caster toward the cell, plays the spell motion
 * and moves the battle's EyeTarget there. After 0.5 s it plays the sound and spawns the effect at
 * the cell.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public sealed class SummonAnimation : ScriptableObject
    {
        [SerializeField]
        private AudioClip sound;

        public static void Play(System.Action callback, Unit unit, SummonAbility ability, Point2 cell)
        {
            TaskManager.Instance.StartCoroutine(PlayCoroutine(callback, unit, ability, cell));
        }

        private static IEnumerator PlayCoroutine(System.Action callback, Unit unit, SummonAbility ability, Point2 cell)
        {
            var request = Resources.LoadAsync<SummonAnimation>("AbilityEffects/SummonAnimation");
            yield return request;

            var prefab = (SummonAnimation)request.asset;

            // The nested IEnumerator runs inside this coroutine, so the load and the animation
            // form one sequence.
            yield return prefab.PlayInternal(callback, unit, ability, cell);
        }

        private IEnumerator PlayInternal(System.Action callback, Unit unit, SummonAbility ability, Point2 cell)
        {
            unit.LookAt(StageUtil.GetUnitFootPosition(cell.x, cell.y));
            unit.PlaySpellMotion();

            unit.Battle.EyeTarget.MoveTo(StageUtil.GetUnitFootPosition(cell.x, cell.y));
            yield return new WaitForSeconds(0.5f);

            SoundManager.Instance.Play(this.sound);

            BattleResource.Instance.CreateSummonEffect(StageUtil.GetUnitFootPosition(cell.x, cell.y));

            // The callback is called with no null check, so callers must pass one. It fires as
            // soon as the effect is created.
            callback();
        }
    }
}

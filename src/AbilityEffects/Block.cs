/*
 * Plays a block within one frame: the subject faces the target cell and starts its attack motion,
 * then the chain is released and the sound played, all before the coroutine's only yield.
 */
using System;
using Action = System.Action;
using System.Collections;
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.AbilityEffects
{
	public class Block : AbilityEffect
	{
		[Header("block")]
		[SerializeField] private GameObject blockPrefab;

		[SerializeField] private AudioClip sound;

		protected override IEnumerator DoPlayEffect(EffectParameter parameter, Action allowChain)
		{
			parameter.Subject.LookAt(parameter.TargetCellPosition);
			parameter.Subject.PlayAttackMotion();
			allowChain();
			SoundManager.Instance.Play(sound);
			yield return null;
		}
	}
}

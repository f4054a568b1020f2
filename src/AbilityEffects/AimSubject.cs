/*
 * Effect component that turns its transform toward the subject's pivot position in OnCreated.
 */
using UnityEngine;

namespace TORVAVIA.AbilityEffects
{
	public class AimSubject : AbilityEffectObject
	{
		public override void OnCreated(Battles.EffectParameter parameter)
		{
			this.transform.LookAt(parameter.Subject.PivotPosition);
		}
	}
}

using System.Collections;
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Speaks one line when its unit is defeated.
	/// </summary>
	public class DefeatTalkEvent : DefeatEvent
	{
		[SerializeField] TalkerType talker;
		[SerializeField] string message;

		protected override IEnumerator OnDefeated()
		{
			yield return Talk(0, talker, Localization.Get(message));
			HideTalkSystem();
		}
	}
}

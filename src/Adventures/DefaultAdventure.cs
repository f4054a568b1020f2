using System;
using System.Collections;
using UnityEngine;

namespace TORVAVIA.Adventures
{
	/// <summary>
	/// An adventure that shows its still and speaks its lines, each a localization key.
	/// </summary>
	public class DefaultAdventure : AdventureScript
	{
		[Serializable]
		public class Line
		{
			public int index;
			public string talker;
			public string message;
		}

		[SerializeField]
		private Sprite still;

		[SerializeField]
		private Line[] lines;

		protected override IEnumerator ProcessCoroutine()
		{
			SetStill(still);
			foreach (var line in lines)
			{
				yield return Talk(line.index, line.talker, Localization.Get(line.message));
			}
		}
	}
}

using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	/// <summary>
	/// One ability in the status window's list: shows its name in its colour and reports a click.
	/// The prefab wires its button to OnClicked.
	/// </summary>
	public class GhostStatusAbilityItem : MonoBehaviour
	{
		[SerializeField]
		private Text label;

		private Ability ability;
		private Action<Ability> onClicked;

		public void Set(Ability ability, Action<Ability> onClicked)
		{
			this.ability = ability;
			this.onClicked = onClicked;
			this.label.text = Localization.Get(ability.DisplayName);
			this.label.color = ability.LabelColor;
		}

		public void OnClicked()
		{
			if (this.onClicked != null) this.onClicked(this.ability);
		}
	}
}

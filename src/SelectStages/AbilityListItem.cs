/*
 * One row of an ability list. Set stores the owning window, an ability or none, and the selection
 * callback, and fills the label. A click hands the stored ability to the callback, so a row
 * without one passes null. Hovering asks the owning window to show that ability's details, and
 * leaving clears them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TORVAVIA.SelectStages
{
	[RequireComponent(typeof(Button), typeof(LongPress))]
	public class AbilityListItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] Text abilityName = null;
		Button button;
		LongPress longPress;
		AbilityListWindow abilityListWindow;
		Ability ability;
		Action<Ability> callback;

		Button Button
		{
			get { return button ?? (button = GetComponent<Button>()); }
		}

		LongPress LongPress
		{
			get { return longPress ?? (longPress = GetComponent<LongPress>()); }
		}

		public void Set(AbilityListWindow parent, string abilityName, Action<Ability> callback)
		{
			this.abilityListWindow = parent;
			this.ability = null;
			this.callback = callback;
			this.abilityName.text = abilityName;
		}

		public void Set(AbilityListWindow parent, Ability ability, Action<Ability> callback)
		{
			// This reuses the text overload, which clears the ability, so the ability has to be
			// assigned after that call.
			Set(parent, Localization.Get(ability.DisplayName), callback);
			this.ability = ability;
		}

		public void OnClicked()
		{
			if (callback != null)
			{
				callback(ability);
			}
		}

		public void OnPointerEnter(PointerEventData ped)
		{
			abilityListWindow.ShowAbilityWindow(ability);
		}

		public void OnPointerExit(PointerEventData ped)
		{
			abilityListWindow.ShowAbilityWindow(null);
		}
	}
}

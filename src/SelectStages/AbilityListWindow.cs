/*
 * Popup for choosing an ability. Show adds one AbilityListItem row per ability under the content
 * root, optionally preceded by an extra row with a fixed label and no ability, then activates
 * itself. Choosing a row hides the window and forwards the choice, or null, to the caller's
 * callback, while OnCanceled hides it without calling back. Deactivation destroys every row, so
 * each Show starts from an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages
{
	public class AbilityListWindow : MonoBehaviour
	{
		[SerializeField] RectTransform abilityListContentsRoot;
		[SerializeField] GameObject abilityListItemPrefab;
		[SerializeField] AbilityWindow abilityWindow;

		Action<Ability> Callback { get; set; }

		public void OnCanceled()
		{
			gameObject.SetActive(false);
		}

		void OnSubmitted(Ability ability)
		{
			gameObject.SetActive(false);
			if (Callback != null)
			{
				Callback(ability);
			}
		}

		public void Show(IEnumerable<Ability> abilities, bool removeButton, Action<Ability> submittedCallback)
		{
			Callback = submittedCallback;

			if (removeButton)
			{
				var o = Instantiate(abilityListItemPrefab, abilityListContentsRoot, false);
				o.GetComponent<AbilityListItem>().Set(this, "はずす", OnSubmitted);
			}

			foreach (var a in abilities)
			{
				var o = Instantiate(abilityListItemPrefab, abilityListContentsRoot, false);
				o.GetComponent<AbilityListItem>().Set(this, a, OnSubmitted);
			}
			gameObject.SetActive(true);
			// The details window stays hidden until a row is hovered.
			abilityWindow.gameObject.SetActive(false);
		}

		private void OnDisable()
		{
			foreach (RectTransform t in abilityListContentsRoot)
			{
				Destroy(t.gameObject);
			}
		}

		public void ShowAbilityWindow(Ability ability)
		{
			abilityWindow.Set(ability);
		}
	}
}

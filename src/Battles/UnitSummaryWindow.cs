/*
 * Shows one UnitWindow for the target when one is set, and for the subject otherwise. The
 * expectation window is shown only for a target that the current EngageExpectation has a builder
 * for. Each setter refreshes at once. Start clears both units, so the windows begin hidden.
 */
using UnityEngine;

namespace TORVAVIA.Battles
{
	public class UnitSummaryWindow : MonoBehaviour
	{
		[SerializeField] UnitWindow unitWindow;
		[SerializeField] ExpectingWindow expectingWindow;

		Unit subjectUnit;
		Unit targetUnit;

		/// <summary>見込みダメージの計算用</summary>
		public EngageExpectation EngageExpectation { get; set; }

		void Start()
		{
			SetSubject(null);
			SetTarget(null);
		}

		public void SetSubject(Unit unit)
		{
			subjectUnit = unit;
			Refresh();
		}

		public void SetTarget(Unit unit)
		{
			targetUnit = unit;
			Refresh();
		}

		void Refresh()
		{
			if (targetUnit) {
				// The Unit converts to bool here, so the window is active only for a live unit. In
				// the else branch this hides the window when the subject is also null.
				unitWindow.gameObject.SetActive(targetUnit);
				unitWindow.Set(targetUnit);
			}
			else {
				unitWindow.gameObject.SetActive(subjectUnit);
				unitWindow.Set(subjectUnit);
			}

			RefreshExpectWindow();
		}

		void RefreshExpectWindow()
		{
			// All three conditions must hold. A null EngageExpectation or a target without an
			// entry in builders hides the window.
			if (targetUnit
					&& EngageExpectation != null
					&& EngageExpectation.builders.ContainsKey(targetUnit)) {
				expectingWindow.gameObject.SetActive(true);
				expectingWindow.Set(EngageExpectation, targetUnit);
			}
			else {
				expectingWindow.gameObject.SetActive(false);
			}
		}
	}
}

/*
 * Fills a battle status window from one unit. It reads the unit's computed status for the maxima
 * and the unit itself for current HP, MP, action point and states, then writes texts, gauge fills,
 * the face image and state labels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.Battles
{
	public class UnitWindow : MonoBehaviour
	{
		[SerializeField] SpriteLoader face;
		[SerializeField] Text unitName;
		[SerializeField] Text level;
		[SerializeField] Text HP;
		[SerializeField] Image hpGauge;
		[SerializeField] Text mp;
		[SerializeField] Image mpGauge;
		[SerializeField] Text actionPoint;
		[SerializeField] Image actionPointGauge;
		[SerializeField] Text stateLabel;
		[SerializeField] Text stateEmptyLabel;

		public Unit Unit { get; private set; }

		public void Set(Unit unit)
		{
			Unit = unit;
			// A null unit is stored, but every text, gauge and face keeps its previous content.
			if (unit != null)
			{
				UnitStatus st = unit.ComputeStatus();

				// 顔
				string facePath = unit.Ghost.Shell.FacePath;
				if (string.IsNullOrEmpty(facePath))
				{
					face.LoadAsync(null);
				}
				else
				{
					// LoadAsync(null) runs before the new path only when the path is neither shown
					// nor loading. A repeat call with the same face skips that step.
					if (face.CurrentPath != facePath && face.LoadingPath != facePath)
					{
						face.LoadAsync(null);
					}
					face.LoadAsync(facePath);
				}

				unitName.text = Localization.Get(unit.Ghost.Name);
				level.text = "LV " + unit.Ghost.Level;

				int hp = unit.HP;
				// HP text is masked for non-friend units with at least 1000 HP and an
				// LPDamageCount of zero or less. For example, an enemy at 1200 HP with count 0
				// shows "???? / ????", while the gauge below still shows the real ratio.
				if (hp >= 1000 && unit.Party != PartyType.Friend && unit.LPDamageCount <= 0) {
					HP.text = "???? / ????";
				} else {
					HP.text = hp.ToString() + " / " + st.FinalStatus[StatusType.HP].ToString();
				}
				hpGauge.fillAmount = Mathf.Clamp01((float)hp / st.FinalStatus[StatusType.HP]);

				int mpCount = unit.MPCount;
				mp.text = mpCount.ToString()
					+ " / " + st.FinalStatus[StatusType.MP].ToString() + " (+" + st.FinalStatus[StatusType.MP回復].ToString() + ")";
				// A maximum MP of 0 leaves the gauge empty instead of dividing by zero.
				if (st.FinalStatus[StatusType.MP] != 0)
				{
					mpGauge.fillAmount = Mathf.Clamp01((float)mpCount / st.FinalStatus[StatusType.MP]);
				}
				else
				{
					mpGauge.fillAmount = 0f;
				}



				// Negative values show 0%, and values above 1 are not capped in the text. For
				// example, 0.755 shows "76%" and 1.2 shows "120%", while the gauge stays full.
				actionPoint.text = Mathf.RoundToInt(100f * Mathf.Max(0f, unit.ActionPoint)) + "%";
				actionPointGauge.fillAmount = Mathf.Clamp01(unit.ActionPoint);

				if (unit.Dying)
				{
					// A dying unit shows only this label with its remaining turn count, and the
					// empty-state label is hidden.
					stateLabel.text = "戦闘不能" + "[" + unit.RemainingTurnCountToRemove + "]";
					stateEmptyLabel.enabled = false;
				}
				else
				{
					var labels = new List<string>();
					foreach (var pair in unit.stateManager.states)
					{
						var label = pair.Key.BuildNameLabel(pair.Value);
						// States whose label comes back empty are left out of the list.
						if (!string.IsNullOrEmpty(label))
						{
							labels.Add(label);
						}
					}
					string value;
					// Up to four labels get a line each. At five or more, they are joined with
					// spaces so the text stays short.
					if (labels.Count < 5)
					{
						value = string.Join(System.Environment.NewLine, labels.ToArray());
					}
					else
					{
						value = string.Join(" ", labels.ToArray());
					}

					stateLabel.text = value;
					stateEmptyLabel.enabled = string.IsNullOrEmpty(value);
				}
			}
		}
	}
}

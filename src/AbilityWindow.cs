/*
 * Fills an ability panel's text with the localized name, a description, and, where they apply,
 * power, MP cost, item count, element and range lines; a null ability hides the panel instead.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TORVAVIA.Battles;

namespace TORVAVIA
{
	public class AbilityWindow : MonoBehaviour
	{
		[SerializeField]
		Text text;

		/// <summary>
		/// user is read only for the item count line, and with no user that line is skipped.
		/// </summary>
		public void Set(Ability ability , Unit user = null, string description = null)
		{
			if(ability == null)
			{
				gameObject.SetActive(false);
				return;
			}

			gameObject.SetActive(true);
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(Localization.Get(ability.DisplayName));
			// A non-empty description argument replaces the ability's own description.
			if(string.IsNullOrEmpty(description))
			{
				sb.AppendLine(ability.description);
			}
			else
			{
				sb.AppendLine(description);
			}

			var engageAbility = ability as EngageAbility;
			if(engageAbility != null)
			{
				// Power and MP cost share one line joined by two spaces; an empty power string or
				// a cost of 0 is left out, and with both gone no line is added.
				var lines = new System.Collections.Generic.List<string>();
				string displayPower = engageAbility.GetDisplayPowerString();
				if(!string.IsNullOrEmpty(displayPower))
				{
					lines.Add(Localization.Get("AbilityWindow.Power", "{power}", displayPower));
				}
				int mpCost = engageAbility.MPCost;
				if(mpCost > 0)
				{
					lines.Add(Localization.Get("AbilityWindow.MPCost", "{value}", mpCost.ToString()));
				}
				if(lines.Count > 0)
				{
					sb.AppendLine(string.Join("  ", lines.ToArray()));
				}

				//消費アイテム
				if(engageAbility.ConsumeArticle && user)
				{
					// Friends show the shared inventory count, while others show 4 minus what this
					// unit has used, so 1 used reads 3.
					if(user.Party == PartyType.Friend)
					{
						sb.AppendLine(Localization.Get("AbilityWindow.ItemCount", "{value}", GameData.Instance.ArticleCounts[engageAbility.ConsumeArticle].ToString()));
					}
					else
					{
						int remainingCount = 4 - user.ConsumedArticleCounts[engageAbility.ConsumeArticle];
						sb.AppendLine(Localization.Get("AbilityWindow.ItemCount", "{value}", remainingCount.ToString()));
					}
				}

				//属性
				if(engageAbility.attackStatus.Elements != 0)
				{
					sb.AppendLine(Localization.Get("AbilityWindow.Element", "{value}", Word.ToText(engageAbility.attackStatus.Elements)));
				}
			}

			var rangeAbility = ability as IRangeAbility;
			if(rangeAbility != null)
			{
				// When both bounds are 0, no range line is added.
				if(rangeAbility.MinRange > 0 || rangeAbility.MaxRange > 0)
				{
					sb.AppendLine(Localization.Get("AbilityWindow.Range",
						"{min}", rangeAbility.MinRange.ToString(),
						"{max}", rangeAbility.MaxRange.ToString()));
				}
			}

			// Trims every trailing CR and LF, so the last AppendLine leaves no empty line.
			text.text = sb.ToString().TrimEnd(System.Environment.NewLine.ToCharArray());
		}
	}
}

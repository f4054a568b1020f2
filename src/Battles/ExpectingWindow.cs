/*
 * Fills a preview panel for a planned attack on one target: the ability name, the expected change
 * in HP, hit and critical chances, and extra status effects with their odds. Colors flag the risk:
 * alert when the outcome is certain (a sure kill or a zero chance), warning when it is only
 * possible.
 */
namespace TORVAVIA.Battles
{
    using System.Linq;
    using System.Text;
    using UnityEngine;
    using UnityEngine.UI;

    public class ExpectingWindow : MonoBehaviour
    {
        [SerializeField]
        Text abilityName = null;

        [SerializeField]
        Text damage = null;

        [SerializeField]
        Text hitProbability = null;

        [SerializeField]
        Text criticalProbability = null;

        [SerializeField]
        Text addition = null;

        [SerializeField]
        Color defaultColor;

        [SerializeField]
        Color alertColor;

        [SerializeField]
        Color warningColor;

        public void Set(EngageExpectation actionExpectation, Unit target)
        {
            var damageBuilder = actionExpectation.builders[target];

            abilityName.text = Localization.Get(actionExpectation.attacker.ability.DisplayName);

            var color = this.defaultColor;
            // This is the expected total over all hits; for damage it is negated so a loss shows
            // as a negative number.
            var v = damageBuilder.ValueForExpectation * actionExpectation.attacker.ability.hitCount;
            switch (damageBuilder.DamageType)
            {
                case DamageType.Damage:
                    v *= -1;
                    // Example: MinValue 30, MaxValue 45, hitCount 2 and target HP 80 give a
                    // minimum of 60, below 80, and a maximum of 90, at or above it, so the color
                    // is warning; with MinValue 40 the minimum of 80 already kills and the color
                    // is alert.
                    if (damageBuilder.MinValue * actionExpectation.attacker.ability.hitCount >= target.HP)
                    {
                        color = alertColor;
                    }
                    else if (damageBuilder.MaxValue * actionExpectation.attacker.ability.hitCount >= target.HP)
                    {
                        color = warningColor;
                    }
                    else
                    {
                        color = this.defaultColor;
                    }
                    break;
                case DamageType.Heal:
                    color = ColorTheme.SupportAbility;
                    break;
            }
            // Abilities that only add effects show no number when nothing is expected, and gains
            // get an explicit plus sign.
            if (v == 0 && actionExpectation.attacker.ability.OnlyAdditionalEffect)
            {
                this.damage.text = null;
            }
            else if (v > 0)
            {
                this.damage.text = "+" + v;
            }
            else
            {
                this.damage.text = v.ToString();
            }
            this.damage.color = color;

            // The shown percentage is clamped to 0..100, while the color below is chosen from the
            // unclamped value.
            var acc = Mathf.Clamp(damageBuilder.Accuracy, 0, 100);
            this.hitProbability.text = acc.ToString() + "%";
            if (damageBuilder.Accuracy == 0)
            {
                this.hitProbability.color = this.alertColor;
            }
            else if (damageBuilder.Accuracy < 100)
            {
                this.hitProbability.color = this.warningColor;
            }
            else
            {
                this.hitProbability.color = this.defaultColor;
            }

            var cacc = Mathf.Clamp(damageBuilder.CriticalAccuracy, 0, 100);
            this.criticalProbability.text = cacc.ToString() + "%";

            // Each effect is listed as its display name, a space and its percent, joined by
            // commas. The color is alert when every listed effect has zero probability, and with
            // no effects the label is disabled.
            if (damageBuilder.Additions.Count > 0)
            {
                this.addition.enabled = true;
                var list = new StringBuilder();
                foreach (var add in damageBuilder.Additions)
                {
                    if (list.Length > 0)
                    {
                        list.Append(", ");
                    }
                    list.Append(add.addition.State.DisplayName);
                    list.Append(' ');
                    list.Append(add.PercentProbability);
                    list.Append('%');
                }
                this.addition.text = list.ToString();
                var c = this.defaultColor;
                if (damageBuilder.Additions.All(a => a.Probability == 0))
                {
                    c = this.alertColor;
                }
                this.addition.color = c;
            }
            else
            {
                this.addition.enabled = false;
            }
        }
    }
}

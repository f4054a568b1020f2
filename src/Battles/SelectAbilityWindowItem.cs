/*
 * Acts as one button in the ability selection list. It shows a label, an optional count and an
 * enabled state, calls its callback with its ability when clicked, and asks the parent
 * SelectAbility to preview the ability on hover. Component lookups are cached on first use. Both
 * public Set overloads funnel into one private Set that decides the label and whether clicks do
 * anything.
 */
namespace TORVAVIA.Battles
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button), typeof(LongPress))]
    public sealed class SelectAbilityWindowItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        Text text = null;

        [SerializeField]
        Text countLabel = null;

        SelectAbility selectAbility = null;
        SelectAbility SelectAbility
        {
            get { return this.selectAbility ?? (this.selectAbility = GetComponentInParent<SelectAbility>()); }
        }

        Text Text
        {
            get { return this.text; }
        }

        Button button;
        Button Button
        {
            get { return this.button ?? (this.button = GetComponent<Button>()); }
        }

        LongPress longPress;
        LongPress LongPress
        {
            get { return this.longPress ?? (this.longPress = GetComponent<LongPress>()); }
        }

        Action<Ability> Callback
        {
            get;
            set;
        }

        Ability Ability
        {
            get;
            set;
        }

        /// <summary>
        /// The listener is added once here, so later Set calls only swap the callback instead of
        /// stacking listeners.
        /// </summary>
        void Start()
        {
            Button.onClick.AddListener(this.OnClicked);
        }

        /// <summary>
        /// Move commands carry no Ability: the callback ignores its argument and hands back the
        /// captured move list, and hovering previews null, the same value used to hide the ability
        /// window.
        /// </summary>
        public void SetMoveCommand(List<MoveAbility> abilities, string text, bool enable, Action<List<MoveAbility>> callback)
        {
            this.Ability = null;
            this.Set(text, ColorTheme.MoveAbility, null, enable, _ => callback(abilities));
        }

        /// <summary>
        /// The command ability is used as an Ability for its name and label color.
        /// </summary>
        public void Set(ICommandAbility ability, int? count, bool enable, Action<Ability> callback)
        {
            this.Ability = ability as Ability;
            this.Set(Localization.Get(this.Ability.DisplayName), this.Ability.LabelColor, count, enable, callback);
        }

        void Set(string text, Color labelColor, int? count, bool enable, Action<Ability> callback)
        {
            this.Text.text = text;
            this.Text.color = labelColor;
            if (count != null)
            {
                this.countLabel.text = count.Value.ToString();
                this.countLabel.enabled = true;
            }
            else
            {
                this.countLabel.enabled = false;
            }

            // A disabled item keeps no callback, so a click that still reaches OnClicked does
            // nothing.
            this.Button.interactable = enable;
            this.Callback = enable ? callback : null;

        }

        void OnClicked()
        {
            if (this.Callback != null)
            {
                this.Callback(this.Ability);
            }
        }

        public void OnPointerEnter(PointerEventData ped)
        {
            this.SelectAbility.ShowAbilityWindow(this.Ability);
        }

        public void OnPointerExit(PointerEventData ped)
        {
            this.SelectAbility.ShowAbilityWindow(null);
        }
    }
}

/*
 * Shared read-only palette for UI text, buttons, map cell highlights, floating numbers and ability
 * categories. Values are built once, when the class is first touched, so the
 * ColorUtil.ConvertFromString calls run during static initialization.
 */
using UnityEngine;


namespace TORVAVIA {
	public static class ColorTheme {
		/// <summary>
		/// Color32 channels are 0 to 255, and the implicit conversion to Color maps them to 0 to 1
		/// floats, so 128 becomes about 0.502.
		/// </summary>
		public static readonly Color TextColor = new Color32(53,53,53,255);
		public static readonly Color TextShadowColor = new Color32(0,0,0,65);
		public static readonly Color InactiveTextColor = new Color32(117,111,101,255);
		public static readonly Color HighlighedButtonColor = new Color32(128,128,128,128);
		public static readonly Color PressedButtonColor = new Color(0.5f, 0.5f, 0.5f, 0.78431374f);

		public static readonly Color AttackAbilityCell = ColorUtil.ConvertFromString("#C70F208B");
		public static readonly Color SupportAbilityCell = ColorUtil.ConvertFromString("#00B63B8B");
		public static readonly Color MoveAbilityCell = ColorUtil.ConvertFromString("#1F4FFF8B");
		public static readonly Color FocusCell = ColorUtil.ConvertFromString("#FFFFFF5C");
		public static readonly Color ZocCell = ColorUtil.ConvertFromString("#DCDC2A40");

		public static readonly Color HealNumber = ColorUtil.ConvertFromString("#75D5A2FF");
		public static readonly Color MPGainNumber = ColorUtil.ConvertFromString("#ffeb40FF");
		public static readonly Color LifeDamageNumber = ColorUtil.ConvertFromString("#BD2222FF");
		public static readonly Color AttackAbility = ColorUtil.ConvertFromString("#783232FF");
		public static readonly Color MoveAbility = ColorUtil.ConvertFromString("#324673FF");
		/// <summary>
		/// Passive, wait and invalid abilities reuse text colors, so changing TextColor or
		/// InactiveTextColor changes them too. These fields must stay below the fields they copy,
		/// because static initializers run in textual order.
		/// </summary>
		public static readonly Color PassiveAbility = ColorTheme.TextColor;
		public static readonly Color SupportAbility = ColorUtil.ConvertFromString("#325832FF");
		public static readonly Color WaitAbility = ColorTheme.TextColor;
		public static readonly Color InvalidAbility = ColorTheme.InactiveTextColor;
    }
}

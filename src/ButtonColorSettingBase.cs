using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	/// <summary>
	/// Marks a button for the colour theme, as TextColorSetting and ToggleColorSetting mark texts
	/// and toggles.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public abstract class ButtonColorSettingBase : MonoBehaviour
	{
	}
}

/*
 * Empty component whose only effect is requiring a Toggle alongside.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	[RequireComponent(typeof(Toggle))]
	public class ToggleColorSetting : MonoBehaviour
	{
	}
}

/*
 * Empty component; Unity adds required Text and Shadow, one per object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Text))]
	[RequireComponent(typeof(Shadow))]
	public class TextColorSetting : MonoBehaviour
	{
	}
}

/*
 * An empty MonoBehaviour that adds no behaviour of its own.
 */
using UnityEngine;

namespace TORVAVIA
{
	public class CancelButtonSetting : MonoBehaviour
	{
	}
}

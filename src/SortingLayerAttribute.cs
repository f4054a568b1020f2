/*
 * Empty PropertyAttribute that serves only as a marker on serialized fields.
 */
using UnityEngine;

namespace TORVAVIA
{
	public class SortingLayerAttribute : PropertyAttribute
	{
	}
}

using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Marks a shrine object on a battle field.
	/// </summary>
	public class Shrine : MonoBehaviour
	{
	}
}

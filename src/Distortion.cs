// Renderer work (a distortion image effect on the camera): a plain stand-in that draws nothing.
using UnityEngine;

namespace TORVAVIA
{
	public class Distortion : MonoBehaviour
	{
	}
}

// Stand-in for Standard Assets' UnityStandardAssets.ImageEffects.PostEffectsBase: the base of the camera image effects; here it draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
	}
}

// Stand-in for Standard Assets' UnityStandardAssets.ImageEffects.BlurOptimized: a camera blur that keeps its settings (enabled, blurSize) and draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : PostEffectsBase
	{
		[Range(0.0f, 10.0f)]
		public float blurSize = 3.0f;
	}
}

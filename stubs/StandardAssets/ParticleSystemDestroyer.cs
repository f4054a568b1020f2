// Stand-in for Standard Assets' UnityStandardAssets.Utility.ParticleSystemDestroyer: Stop() stops the object's particle systems and destroys the object once their particles are gone.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
	public class ParticleSystemDestroyer : MonoBehaviour
	{
		/// <summary>
		/// Seconds the particles already emitted live on after Stop; the object is destroyed then.
		/// </summary>
		public float particleLifetime = 1.0f;

		public void Stop()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
			{
				system.Stop();
			}
			Destroy(gameObject, particleLifetime);
		}
	}
}

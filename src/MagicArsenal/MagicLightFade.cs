/*
 * Fades the Light on this object linearly to zero over life seconds. It can then destroy the
 * object.
 */
using UnityEngine;
namespace MagicArsenal
{
	public class MagicLightFade : MonoBehaviour
	{
		private Light li;
		private float initIntensity;
		[Header("Seconds to dim the light")]
		public float life=0.2f;
		public bool killAfterLife=true;
		
		// Use this for initialization
		void Start () {
			if (gameObject.GetComponent<Light>()) {
				li = gameObject.GetComponent<Light>();
				initIntensity = li.intensity;
			}
			else {
				print("No light object found on " + gameObject.name);
			}
			
		}
		
		// Update is called once per frame
		void Update () {
			if (gameObject.GetComponent<Light>()) {
				// Subtracts a fixed share per frame. With an intensity of 2 and life of 0.2, a
				// 0.02-second frame removes 0.2, so the light is out after 10 frames.
				li.intensity -= initIntensity*(Time.deltaTime/life);
				if (killAfterLife && li.intensity<=0){
					Destroy(gameObject);
				}
			}
		}
	}
}

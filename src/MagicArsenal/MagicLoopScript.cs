/*
 * Keeps re-spawning chosenEffect at this transform. Only one copy exists at a time.
 */
using UnityEngine;
using System.Collections;
namespace MagicArsenal
{
	public class MagicLoopScript : MonoBehaviour
	{
		public GameObject chosenEffect;
		public float loopTimeLimit=2f;

		// Use this for initialization
		void Start () {
			PlayEffect();
			
		}
		public void PlayEffect()
		{
			StartCoroutine("EffectLoop");
		}
		
		//Effect player
		IEnumerator EffectLoop (){
			// Each copy lives for loopTimeLimit seconds, is destroyed, and then the loop starts
			// again.
			var effectPlayer=Instantiate(chosenEffect, transform.position, transform.rotation );
			yield return new WaitForSeconds(loopTimeLimit);
			Destroy(effectPlayer);
			PlayEffect();
		}
	}
}

/*
 * Spins the object every frame by rotateVector degrees per second, in local or world space.
 */
using UnityEngine;
namespace MagicArsenal
{
	public class MagicRotation : MonoBehaviour
	{
		public spaceEnum rotateSpace;
		public enum spaceEnum{Local,World};
		[Header ("Rotate axises by degrees per second")]
		public Vector3 rotateVector=Vector3.zero;
		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			if (rotateSpace==spaceEnum.Local){
				// Scaling by deltaTime keeps the speed tied to time, not to frame rate.
				transform.Rotate(rotateVector*Time.deltaTime);
			}
			if (rotateSpace==spaceEnum.World){
				transform.Rotate(rotateVector*Time.deltaTime, Space.World);
			}
			
		}
	}
}

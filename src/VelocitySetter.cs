/*
 * Gives the object's Rigidbody a fixed starting velocity and angular velocity, set once in Start
 * from inspector values.
 */
using UnityEngine;

namespace TORVAVIA
{
	[RequireComponent(typeof(Rigidbody))]
	public class VelocitySetter : MonoBehaviour
	{
		[SerializeField]
		new Vector3 velocity;

		[SerializeField]
		Vector3 angularVelocity;

		void Start()
		{
			var rigidbody = GetComponent<Rigidbody>();
			rigidbody.velocity = velocity;
			rigidbody.angularVelocity = angularVelocity;
		}
	}
}

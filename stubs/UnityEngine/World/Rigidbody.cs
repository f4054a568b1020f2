// Stand-in for UnityEngine's Rigidbody: keeps the velocities it is given; there is no physics.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 m_Velocity;
		Vector3 m_AngularVelocity;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
	}
}

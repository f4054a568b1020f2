// Stand-in for UnityEngine's Physics, Physics2D, RaycastHit and RaycastHit2D: no physics; a 3D ray hits the object the host says the pointer is over.
namespace UnityEngine
{
	public struct RaycastHit
	{
		Transform m_Transform;
		Vector3 m_Point;
		float m_Distance;

		internal RaycastHit(Transform transform, Vector3 point, float distance)
		{
			m_Transform = transform;
			m_Point = point;
			m_Distance = distance;
		}

		public Transform transform { get { return m_Transform; } }
		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
	}

	public static class Physics
	{
		// the world object under the pointer, set by the host's point command (null: over nothing)
		public static GameObject PointedObject { get; set; }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity);
		}

		// any ray hits the pointed object while it is alive and active, at its position
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			GameObject target = PointedObject;
			if (target == null || !target.activeInHierarchy)
			{
				hitInfo = new RaycastHit();
				return false;
			}
			Vector3 point = target.transform.position;
			float distance = Vector3.Distance(ray.origin, point);
			if (distance > maxDistance)
			{
				hitInfo = new RaycastHit();
				return false;
			}
			hitInfo = new RaycastHit(target.transform, point, distance);
			return true;
		}

		public static bool Raycast(Ray ray)
		{
			RaycastHit hitInfo;
			return Raycast(ray, out hitInfo);
		}
	}

	public struct RaycastHit2D
	{
		Collider2D m_Collider;
		Vector2 m_Point;
		float m_Distance;

		public Collider2D collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Vector2 point { get { return m_Point; } set { m_Point = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.m_Collider != null;
		}
	}

	public static class Physics2D
	{
		// there are no 2D colliders to hit
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return new RaycastHit2D();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			return new RaycastHit2D();
		}
	}
}

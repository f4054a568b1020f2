// Stand-in for UnityEngine's Collider2D and BoxCollider2D: a 2D collider's shape values, kept; there is no physics.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		[SerializeField] Vector2 m_Offset;
		[SerializeField] bool m_IsTrigger;

		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }
	}
}

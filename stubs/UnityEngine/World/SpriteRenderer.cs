// Stand-in for UnityEngine's SpriteRenderer: the sprite, colour and flips of a 2D renderer, kept; nothing is drawn.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_FlipX;
		[SerializeField] bool m_FlipY;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
		public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }
	}
}

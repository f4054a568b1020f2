// Stand-in for UnityEngine's Renderer: the sorting and property-block values of a renderer, kept; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] int m_SortingLayerID;
		[SerializeField] string m_SortingLayerName = "Default";
		[SerializeField] int m_SortingOrder;
		MaterialPropertyBlock m_PropertyBlock;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

		// the renderer keeps a copy of the block's values, as Unity does
		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null)
			{
				m_PropertyBlock = null;
				return;
			}
			m_PropertyBlock = new MaterialPropertyBlock();
			m_PropertyBlock.CopyFrom(properties);
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			if (m_PropertyBlock != null)
			{
				dest.CopyFrom(m_PropertyBlock);
			}
		}
	}
}

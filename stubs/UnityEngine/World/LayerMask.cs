// Stand-in for UnityEngine's LayerMask: the built-in layers by name.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		public int value { get; set; }

		/// <summary>
		/// Only built-in names resolve; Unity also resolves project-defined layers.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			return layerName == null ? -1 : System.Array.IndexOf(s_Names, layerName);
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int intVal)
		{
			return new LayerMask { value = intVal };
		}
	}
}

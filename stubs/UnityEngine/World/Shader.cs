// Stand-in for UnityEngine's Shader: only PropertyToID, which numbers each property name once.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_Ids.TryGetValue(name, out id))
			{
				id = s_Ids.Count + 1;
				s_Ids[name] = id;
			}
			return id;
		}
	}
}

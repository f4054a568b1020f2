/*
 * Lets Shadow subclasses edit the mesh as a flat triangle vertex list: the stream is copied into
 * the pooled list, passed to the abstract ModifyMesh, and written back as triangles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	public abstract class ShadowVertexModifier : Shadow
	{
		protected abstract void ModifyMesh(List<UIVertex> verts);

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

            var vertices = UIVerticesPool.Get();
			vh.GetUIVertexStream(vertices);

			ModifyMesh(vertices);

			vh.Clear();
			vh.AddUIVertexTriangleStream(vertices);
		}
	}
}

/*
 * Hands out one shared vertex list held through a weak reference, so the mesh effects reuse it
 * between calls while the garbage collector may still reclaim it. Get returns the same instance
 * until it is collected, and callers refill it before use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    public static class UIVerticesPool
    {
        static System.WeakReference verticesBuffer;

        public static List<UIVertex> Get()
        {
            List<UIVertex> vertex = null;

            if (verticesBuffer != null) {
                vertex = verticesBuffer.Target as List<UIVertex>;
            }

            if (vertex == null) {
                vertex = new List<UIVertex>();
                if (verticesBuffer == null) {
                    // The WeakReference is created once; afterwards only its target is replaced
                    // with the new list.
                    verticesBuffer = new System.WeakReference(vertex);
                } else {
                    verticesBuffer.Target = vertex;
                }
            }

            return vertex;
        }
    }
}

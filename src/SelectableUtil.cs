/*
 * Computes where UI objects sit in drawing order. GetHierarchyPosition encodes a child's path
 * below a parent as a fraction that grows for later siblings. Order compares two objects by their
 * root canvas's render mode, then camera depth, then canvas render order, and finally by that
 * fraction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    public static class SelectableUtil
    {
        /// <summary>
        /// 2つの階層の子供の並び順の前後関係を実数にして返す
        /// </summary>
        public static double GetHierarchyPosition(Transform parent, Transform child)
        {
            double position = 0;
            // Each level walking up folds its sibling index into the fraction, so levels nearer
            // the parent, divided last, weigh most. Example: index 1 of 2 under a node that is
            // index 0 of 3 gives (1+1)/3 = 0.667, then (0.667+1)/4 = 0.417.
            for (var current = child; current != parent; current = current.parent) {
                // A child not below parent runs out of parents and gets negative infinity, which
                // sorts before every real position.
                if (!current || !current.parent) return double.NegativeInfinity;
                var siblingIndex = current.GetSiblingIndex();
                var siblingCount = current.parent.childCount;
                position += siblingIndex + 1;
                position /= siblingCount + 1;
            }
            return position;
        }

        private static Order GetUIPosition(Transform transform)
        {
            var canvas = transform.GetComponentInParent<Canvas>().rootCanvas;
            var position = GetHierarchyPosition(canvas.transform, transform);
            return new Order { rootCanvas = canvas, position = position };
        }

        private struct Order
        {
            public Canvas rootCanvas;
            public double position;

            public bool NearerThan(Order target)
            {
                if (rootCanvas.renderMode != target.rootCanvas.renderMode) {
                    // A lower RenderMode value counts as nearer; in Unity's enum
                    // ScreenSpaceOverlay is the lowest.
                    return rootCanvas.renderMode < target.rootCanvas.renderMode;
                }
                if (rootCanvas.worldCamera && target.rootCanvas.worldCamera && (rootCanvas.worldCamera != target.rootCanvas.worldCamera)) {
                    return rootCanvas.worldCamera.depth > target.rootCanvas.worldCamera.depth;
                }
                if (rootCanvas.renderOrder != target.rootCanvas.renderOrder) {
                    return rootCanvas.renderOrder > target.rootCanvas.renderOrder;
                }
                // A larger position is later in the hierarchy and is drawn over earlier siblings,
                // so it counts as nearer.
                return position > target.position;
            }
        }
    }
}

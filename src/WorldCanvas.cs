/*
 * Each frame, turns every child to the camera's rotation and reorders siblings by the frame each
 * child first appeared, then by depth along the camera's forward axis; a persistent first-seen map
 * drives the order.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA {
    [RequireComponent(typeof(Canvas))]
    public class WorldCanvas : MonoBehaviour {
        Canvas canvas;
        Canvas Canvas => canvas ?? (canvas = GetComponent<Canvas>());

        Dictionary<Transform, int> addedFrames = new Dictionary<Transform, int>();

        void LateUpdate() {
            if(transform.childCount == 0) return;

            var dotDict = new Dictionary<Transform, float>(transform.childCount);
            foreach(Transform child in transform) {
                child.rotation = Canvas.worldCamera.transform.rotation;

                // https://forum.unity.com/threads/world-space-ui-layering-issues.517375/
                dotDict[child] = Vector3.Dot(Canvas.worldCamera.transform.forward, child.position);

                if(!addedFrames.ContainsKey(child)) addedFrames.Add(child, Time.frameCount);
            }

            // Rebuilding from the current children drops entries for children that have left.
            addedFrames = dotDict.ToDictionary(a => a.Key, a => addedFrames[a.Key]);

            int siblingIndex = 0;
            // Larger dot values (farther along the view) get lower indices, so they draw first.
            foreach(var a in dotDict.OrderBy(a => addedFrames[a.Key]).ThenByDescending(a => a.Value)) {
                a.Key.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }
        }
    }
}

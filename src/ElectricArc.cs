/*
 * Draws a jittering line from this object to end each frame. Both endpoints stay fixed, each point
 * between them is displaced randomly within randomRange, and the width curve is rebuilt with a
 * random width at every point.
 */
using UnityEngine;

namespace TORVAVIA
{
    [RequireComponent(typeof(LineRenderer))]
    public class ElectricArc : MonoBehaviour
    {
        private LineRenderer renderer;
        private LineRenderer Renderer { get { return renderer ?? (renderer = GetComponent<LineRenderer>()); } }
        [SerializeField, Range(1, 20)] private int positionCount = 10;
        [SerializeField] private Transform end;
        [SerializeField, Range(0.01f, 10)] private float randomRange = 1;
        public float width = 1;
        private AnimationCurve widthCurve;

        private void Update()
        {
            Renderer.positionCount = positionCount;

            if (widthCurve == null)
            {
                widthCurve = new AnimationCurve();
            }

            // Old keys are cleared so the same curve object is reused each frame.
            while (widthCurve.length > 0)
            {
                widthCurve.RemoveKey(0);
            }

            for (int i = 0; i < positionCount; i++)
            {
                // Keys are evenly spaced over 0..1, and Max(..., 1) avoids dividing by zero for a
                // single point; 5 points give times 0, 0.25, 0.5, 0.75 and 1.
                widthCurve.AddKey((float)i / Mathf.Max(positionCount - 1, 1), Random.Range(0f, width));
            }
            Renderer.widthCurve = widthCurve;

            for (int i = 0; i < positionCount; i++)
            {
                var start = transform.position;
                var end = this.end.position;
                var position = Vector3.Lerp(start, end, (float)i / Mathf.Max(positionCount - 1, 1));
                if (0 < i && i < positionCount - 1)
                {
                    position += Random.insideUnitSphere * randomRange;
                }
                Renderer.SetPosition(i, position);
            }
        }
    }
}

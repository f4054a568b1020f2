/*
 * Moves and zooms the camera rig. Position goals and a zoom scale are eased values that the move
 * and scale methods retarget, and LateUpdate reads them each frame. Positions are clamped to the
 * optional Bounds both when a goal is set and when it is applied. Shakes and punches sit in lists
 * as timed entries that LateUpdate adds on top and drops once complete. The final scale becomes a
 * centred viewport rect passed to the camera's Zoom component, while Flash fades a white sprite
 * overlay on its own tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
    public class CameraController : CameraControllerBase
    {
        /// <summary>
        /// Each effect getter fetches its component from Camera on first use and reuses the cached
        /// reference afterwards.
        /// </summary>
        public Grayscale Grayscale { get { return grayscale ?? (grayscale = Camera.GetComponent<Grayscale>()); } }
        public Ripple Ripple { get { return ripple ?? (ripple = Camera.GetComponent<Ripple>()); } }
        public Distortion Distortion { get { return distortion ?? (distortion = Camera.GetComponent<Distortion>()); } }
        public Negative Negative { get { return negative ?? (negative = Camera.GetComponent<Negative>()); } }
        public ShakeColor ShakeColor { get { return shakeColor ?? (shakeColor = Camera.GetComponent<ShakeColor>()); } }
        public Shimmer Shimmer { get { return shimmer ?? (shimmer = Camera.GetComponent<Shimmer>()); } }
        public WaterMirror2D WaterMirror2D { get { return waterMirror2D ?? (waterMirror2D = Camera.GetComponent<WaterMirror2D>()); } }
        private Zoom Zoom { get { return zoom ?? (zoom = Camera.GetComponent<Zoom>()); } }
        /// <summary>
        /// Goal axes are created on first use and jumped to the current position, so nothing moves
        /// until a goal is set; easeOutQuart is the default easing.
        /// </summary>
        private EasingValue GoalX
        {
            get
            {
                if (_goalX == null)
                {
                    _goalX = new EasingValue();
                    _goalX.JumpTo(transform.position.x);
                    _goalX.EasingFunction = EasingUtil.easeOutQuart;
                }
                return _goalX;
            }
        }
        private EasingValue GoalY
        {
            get
            {
                if (_goalY == null)
                {
                    _goalY = new EasingValue();
                    _goalY.JumpTo(transform.position.y);
                    _goalY.EasingFunction = EasingUtil.easeOutQuart;
                }
                return _goalY;
            }
        }
        private EasingValue GoalZ
        {
            get
            {
                if (_goalZ == null)
                {
                    _goalZ = new EasingValue();
                    _goalZ.JumpTo(transform.position.z);
                    _goalZ.EasingFunction = EasingUtil.easeOutQuart;
                }
                return _goalZ;
            }
        }
        /// <summary>
        /// Zoom factor starting at 1; larger values zoom in, since LateUpdate shows 1/scale of the
        /// view.
        /// </summary>
        private EasingValue SizeScale
        {
            get
            {
                if (_sizeScale == null)
                {
                    _sizeScale = new EasingValue();
                    _sizeScale.JumpTo(1f);
                    _sizeScale.EasingFunction = EasingUtil.easeOutQuart;
                }
                return _sizeScale;
            }
        }

        /// <summary>
        /// Optional world-space box limiting positions; null turns clamping off.
        /// </summary>
        public Bounds? Bounds { get; set; }
        /// <summary>
        /// Write-only; replaces the easing on the three position axes and the scale together.
        /// </summary>
        public Func<float, float, float, float> EasingFunction
        {
            set
            {
                GoalX.EasingFunction = value;
                GoalY.EasingFunction = value;
                GoalZ.EasingFunction = value;
                SizeScale.EasingFunction = value;
            }
        }

        [SerializeField] private Transform cameraRotation;

        [SerializeField]
        private SpriteRenderer flashLight;

        private Grayscale grayscale;
        private Ripple ripple;
        private Distortion distortion;
        private Negative negative;
        private ShakeColor shakeColor;
        private Shimmer shimmer;
        private WaterMirror2D waterMirror2D;
        private Zoom zoom;
        public Quaternion Rotation
        {
            get { return cameraRotation.rotation; }
            set { cameraRotation.rotation = value; }
        }
        private EasingValue _goalX;
        private EasingValue _goalY;
        private EasingValue _goalZ;
        /// <summary>
        /// Active punches; each subtracts its Value from the scale until it completes.
        /// </summary>
        private List<PunchValue> punchScales = new List<PunchValue>();
        private EasingValue _sizeScale;
        /// <summary>
        /// Active shakes, each adding a fading random offset until its time is up.
        /// </summary>
        private List<ShakeValue> shakePositions = new List<ShakeValue>();
        /// <summary>
        /// Eases all three axes toward the clamped point with a duration argument of 1.
        /// </summary>
        public void MoveTo(Vector3 pos)
        {
            pos = GetClampedPosition(pos);
            GoalX.EaseTo(pos.x, 1);
            GoalY.EaseTo(pos.y, 1);
            GoalZ.EaseTo(pos.z, 1);
        }
        public void MoveAdd(Vector3 pos)
        {
            // Adds to the goal, not to the eased position, so calls made mid-ease build up: with
            // goal x at 5, two MoveAdd calls of 2 aim at 9 even while the camera is still near 5.
            var c = new Vector3(GoalX.ToValue + pos.x, GoalY.ToValue + pos.y, GoalZ.ToValue + pos.z);
            c = GetClampedPosition(c);
            GoalX.EaseTo(c.x, 0.1f);
            GoalY.EaseTo(c.y, 0.1f);
            GoalZ.EaseTo(c.z, 0.1f);
        }
        public void JumpTo(Vector3 pos)
        {
            pos = GetClampedPosition(pos);
            GoalX.JumpTo(pos.x);
            GoalY.JumpTo(pos.y);
            GoalZ.JumpTo(pos.z);
        }
        /// <summary>
        /// The shake amplitude per axis is value, shrinking linearly to nothing over time seconds;
        /// several shakes add together.
        /// </summary>
        public void Shake(Vector3 value, float time)
        {
            shakePositions.Add(new ShakeValue(time, value));
        }
        public void ScaleTo(float scale)
        {
            // Clamped to 0.5..2, so the zoom rect side stays between half and twice the viewport.
            scale = Mathf.Clamp(scale, 0.5f, 2f);
            SizeScale.EaseTo(scale, 1f);
        }
        public void ScaleAdd(float scale)
        {
            // Relative to the target scale, not the current eased one.
            ScaleTo(SizeScale.ToValue + scale);
        }
        public void PunchScale()
        {
            punchScales.Add(new PunchValue(0.3f, 0.3f));
        }
        private void LateUpdate()
        {
            // Clamped again because Bounds may have changed since the goal was set; shake offsets
            // are added after this, outside the clamp.
            var pos = GetClampedPosition(new Vector3(GoalX.Value, GoalY.Value, GoalZ.Value));
            {
                // The index advances only when nothing was removed, so RemoveAt skips no entry.
                for (var i = 0; i < shakePositions.Count;)
                {
                    if (shakePositions[i].Completed)
                    {
                        shakePositions.RemoveAt(i);
                        continue;
                    }
                    pos += shakePositions[i].GetRandomValue();
                    i++;
                }
            }
            transform.position = pos;
            var scale = SizeScale.Value;
            {
                for (var i = 0; i < punchScales.Count;)
                {
                    if (punchScales[i].Completed)
                    {
                        punchScales.RemoveAt(i);
                        continue;
                    }
                    scale -= punchScales[i].Value;
                    i++;
                }
            }
            // Example: scale 2 gives value 0.5 and the rect (0.25, 0.25, 0.5, 0.5), the centre
            // half of the view; scale 0.5 gives a rect of side 2 starting at -0.5.
            var value = 1 / scale;
            var area = new Rect(0.5f - value / 2, 0.5f - value / 2, value, value);
            Zoom.Set(area);
        }
        private Vector3 GetClampedPosition(Vector3 position)
        {
            if (Bounds != null)
            {
                position = Vector3.Min(position, Bounds.Value.max);
                position = Vector3.Max(position, Bounds.Value.min);
            }
            return position;
        }
        public void Flash(float intensity, float duration)
        {
            flashLight.enabled = true;
            flashLight.color = Color.clear;
            // The curve runs from intensity at time 0 to zero at duration, and the tween feeds
            // elapsed time from 0 to duration, so the overlay's alpha follows the curve.
            var function = CubicFunction.Process2PointsAndVelocity(new Vector2(0, intensity), new Vector2(duration, 0), new Vector2(duration, 0));
            Tween.Value(gameObject, duration).From(0f).To(duration)
                .Callback(a => flashLight.color = new Color(1f, 1f, 1f, function.Evaluate(a))).OnFinished(() => flashLight.enabled = false);
        }
        /// <summary>
        /// The target position, which the camera may not have reached yet.
        /// </summary>
        public Vector3 Goal { get { return new Vector3(GoalX.ToValue, GoalY.ToValue, GoalZ.ToValue); } }
        private class ShakeValue
        {
            private float duration;
            private float startedTime;
            private Vector3 value;
            public bool Completed { get { return Time.time >= startedTime + duration; } }
            public ShakeValue(float duration, Vector3 value)
            {
                this.startedTime = Time.time;
                this.duration = duration;
                this.value = value;
            }
            public Vector3 GetRandomValue()
            {
                // Example: a duration of 0.5 with 0.25 s elapsed gives rate 0.5, so each axis
                // moves within half its value either way.
                var rate = 1 - Mathf.Clamp01(NormalizedTime);
                return new Vector3(
                    UnityEngine.Random.Range(-1f, 1f) * rate * value.x,
                    UnityEngine.Random.Range(-1f, 1f) * rate * value.y,
                    UnityEngine.Random.Range(-1f, 1f) * rate * value.z);
            }
            /// <summary>
            /// A zero duration counts as complete at once, and LateUpdate checks Completed first,
            /// so this division is never reached for it.
            /// </summary>
            private float NormalizedTime { get { return (Time.time - startedTime) / duration; } }
        }
    }
}

/*
 * Represents a 3D curve as three separate CubicFunction objects, one per axis, all driven by the
 * same parameter t. Evaluate and Velocity sample each axis and pack the results into a Vector3.
 * The static factories take constraints as (time, vector) pairs, split each vector into x, y and
 * z, and pass each axis to the CubicFunction factory of the same name, so every constraint holds
 * axis by axis. MoveTo runs a coroutine on TaskManager.Instance that moves a Transform along the
 * curve from t = 0 to duration and then calls an optional callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TORVAVIA
{
    public class CubicFunction3
    {
        /// <summary>
        /// All three axes must be assigned before Evaluate or Velocity is called, because each call
        /// reads every axis.
        /// </summary>
        public CubicFunction x, y, z;

        public Vector3 Evaluate(float t)
        {
            return new Vector3(x.Evaluate(t), y.Evaluate(t), z.Evaluate(t));
        }

        public Vector3 Velocity(float t)
        {
            return new Vector3(x.Velocity(t), y.Velocity(t), z.Velocity(t));
        }

        public void MoveTo(Transform transform, float duration, Action completion = null)
        {
            // The coroutine runs up to its first yield inside this call, so the first position is
            // applied at once, and it keeps running on TaskManager even if the moved object's own
            // behaviours stop.
            TaskManager.Instance.StartCoroutine(MoveToCoroutine(transform, duration, completion));
        }

        IEnumerator MoveToCoroutine(Transform transform, float duration, Action completion)
        {
            var startedTime = Time.time;
            // The Unity null check ends the loop when the transform is destroyed, and completion
            // is still called in that case.
            while (transform)
            {
                // Clamping puts the last frame exactly at the end: with duration 1 and a frame at
                // 1.03 seconds, t becomes 1 and the loop then stops.
                var elapsedTime = Mathf.Min(duration, Time.time - startedTime);
                transform.position = Evaluate(elapsedTime);
                // A duration of zero or less places the transform once at Evaluate(duration) and
                // finishes without waiting a frame.
                if (elapsedTime >= duration) break;

                yield return null;
            }

            if (completion != null)
            {
                completion();
            }
        }

        // ３点と１速度を通る関数
        public static CubicFunction3 Process3PointsAndVelocity(float t1, Vector3 p, float t2, Vector3 q, float t3, Vector3 r, float tv, Vector3 v)
        {
            // Each Vector2 pairs a time with one component: p = (1, 2, 3) at t1 = 0 gives the x
            // axis the point (0, 1), the y axis (0, 2) and the z axis (0, 3).
            return new CubicFunction3
            {
                x = CubicFunction.Process3PointsAndVelocity(new Vector2(t1, p.x), new Vector2(t2, q.x), new Vector2(t3, r.x), new Vector2(tv, v.x)),
                y = CubicFunction.Process3PointsAndVelocity(new Vector2(t1, p.y), new Vector2(t2, q.y), new Vector2(t3, r.y), new Vector2(tv, v.y)),
                z = CubicFunction.Process3PointsAndVelocity(new Vector2(t1, p.z), new Vector2(t2, q.z), new Vector2(t3, r.z), new Vector2(tv, v.z))
            };
        }

        // ２点と２速度を通る関数
        public static CubicFunction3 Process2PointsAnd2Velocities(float t1, Vector3 p, float t2, Vector3 q, float tv1, Vector3 v1, float tv2, Vector3 v2)
        {
            // The velocities carry their own times tv1 and tv2, so they need not match t1 or t2.
            return new CubicFunction3
            {
                x = CubicFunction.Process2PointsAnd2Velocities(new Vector2(t1, p.x), new Vector2(t2, q.x), new Vector2(tv1, v1.x), new Vector2(tv2, v2.x)),
                y = CubicFunction.Process2PointsAnd2Velocities(new Vector2(t1, p.y), new Vector2(t2, q.y), new Vector2(tv1, v1.y), new Vector2(tv2, v2.y)),
                z = CubicFunction.Process2PointsAnd2Velocities(new Vector2(t1, p.z), new Vector2(t2, q.z), new Vector2(tv1, v1.z), new Vector2(tv2, v2.z))
            };
        }

        // ２点と１速度と１加速度を通る関数
        public static CubicFunction3 Process2PointsVelocityAndAccel(float t1, Vector3 p, float t2, Vector3 q, float tv, Vector3 v, float ta, Vector3 a)
        {
            // v is the velocity required at time tv and a is the acceleration required at time ta,
            // fitted together with the two timed positions.
            return new CubicFunction3
            {
                x = CubicFunction.Process2PointsVelocityAndAccel(new Vector2(t1, p.x), new Vector2(t2, q.x), new Vector2(tv, v.x), new Vector2(ta, a.x)),
                y = CubicFunction.Process2PointsVelocityAndAccel(new Vector2(t1, p.y), new Vector2(t2, q.y), new Vector2(tv, v.y), new Vector2(ta, a.y)),
                z = CubicFunction.Process2PointsVelocityAndAccel(new Vector2(t1, p.z), new Vector2(t2, q.z), new Vector2(tv, v.z), new Vector2(ta, a.z))
            };
        }

        // ３点を通る関数
        public static CubicFunction3 Process3Points(float t1, Vector3 p, float t2, Vector3 q, float t3, Vector3 r)
        {
            return new CubicFunction3
            {
                x = CubicFunction.Process3Points(new Vector2(t1, p.x), new Vector2(t2, q.x), new Vector2(t3, r.x)),
                y = CubicFunction.Process3Points(new Vector2(t1, p.y), new Vector2(t2, q.y), new Vector2(t3, r.y)),
                z = CubicFunction.Process3Points(new Vector2(t1, p.z), new Vector2(t2, q.z), new Vector2(t3, r.z))
            };
        }

        /// <summary>
        /// Four timed positions per axis are handed to CubicFunction.Process4Points.
        /// </summary>
        public static CubicFunction3 Process4Points(float t1, Vector3 p, float t2, Vector3 q, float t3, Vector3 r, float t4, Vector3 s)
        {
            return new CubicFunction3
            {
                x = CubicFunction.Process4Points(new Vector2(t1, p.x), new Vector2(t2, q.x), new Vector2(t3, r.x), new Vector2(t4, s.x)),
                y = CubicFunction.Process4Points(new Vector2(t1, p.y), new Vector2(t2, q.y), new Vector2(t3, r.y), new Vector2(t4, s.y)),
                z = CubicFunction.Process4Points(new Vector2(t1, p.z), new Vector2(t2, q.z), new Vector2(t3, r.z), new Vector2(t4, s.z))
            };
        }

        public static CubicFunction3 Process2PointsAndVelocity(float t1, Vector3 p, float t2, Vector3 q, float tv, Vector3 v)
        {
            return new CubicFunction3
            {
                x = CubicFunction.Process2PointsAndVelocity(new Vector2(t1, p.x), new Vector2(t2, q.x), new Vector2(tv, v.x)),
                y = CubicFunction.Process2PointsAndVelocity(new Vector2(t1, p.y), new Vector2(t2, q.y), new Vector2(tv, v.y)),
                z = CubicFunction.Process2PointsAndVelocity(new Vector2(t1, p.z), new Vector2(t2, q.z), new Vector2(tv, v.z))
            };
        }

        /// <summary>
        /// Only two timed positions constrain each axis; CubicFunction.Process2Points decides how
        /// the remaining coefficients are set.
        /// </summary>
        public static CubicFunction3 Process2Points(float t1, Vector3 p, float t2, Vector3 q)
        {
            return new CubicFunction3
            {
                x = CubicFunction.Process2Points(new Vector2(t1, p.x), new Vector2(t2, q.x)),
                y = CubicFunction.Process2Points(new Vector2(t1, p.y), new Vector2(t2, q.y)),
                z = CubicFunction.Process2Points(new Vector2(t1, p.z), new Vector2(t2, q.z))
            };
        }
    }
}

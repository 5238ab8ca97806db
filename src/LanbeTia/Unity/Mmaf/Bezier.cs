/*
 * Evaluates quadratic and cubic Bezier curves and their first derivatives for a parameter t. All
 * overloads except the quadratic derivative clamp t to 0..1 first. BezierSpline samples its
 * segments through the cubic GetPoint.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public static class Bezier {
        public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t) {
            t = Mathf.Clamp01(t);
            var oneMinusT = 1f - t;
            // Bernstein weights (1-t)², 2(1-t)t and t² sum to 1; at t = 0.5 they are 0.25, 0.5,
            // 0.25, so the middle control point pulls hardest.
            return (oneMinusT * oneMinusT * p0) + (2f * oneMinusT * t * p1) + (t * t * p2);
        }

        /// <summary>
        /// Here t is used as given, without clamping.
        /// </summary>
        public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, float t) {
            return 2f * (1f - t) * (p1 - p0) + 2f * t * (p2 - p1);
        }

        public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
            t = Mathf.Clamp01(t);
            var oneMinusT = 1f - t;
            // Cubic Bernstein weights; at t = 0.5 they are 1/8, 3/8, 3/8, 1/8, so the two inner
            // handles pull harder than the endpoints.
            return (oneMinusT * oneMinusT * oneMinusT * p0) + (3f * oneMinusT * oneMinusT * t * p1) + (3f * oneMinusT * t * t * p2) + (t * t * t * p3);
        }

        public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
            t = Mathf.Clamp01(t);
            var oneMinusT = 1f - t;
            // The derivative of the cubic form: a weighted sum of the three control-polygon edges,
            // scaled by 3.
            return (3f * oneMinusT * oneMinusT * (p1 - p0)) + (6f * oneMinusT * t * (p2 - p1)) + (3f * t * t * (p3 - p2));
        }
    }
}

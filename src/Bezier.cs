using UnityEngine;

/// <summary>
/// Handles retrieval of position and first derivate (tangent) of Bezier curves.
/// </summary>
public static class Bezier
{	
	/// <summary>
	/// Gets a point on a 2 order Bezier curve.
	/// </summary>
	/// <returns>Point on curve.</returns>
	/// <param name="p0">Start point.</param>
	/// <param name="p1">Control point.</param>
	/// <param name="p2">End point.</param>
	/// <param name="t">Time.</param>
	public static Vector3 GetPoint (Vector3 p0, Vector3 p1, Vector3 p2, float t) 
	{
		// Clamped so values outside 0..1 return the end points instead of extrapolating.
		t = Mathf.Clamp01(t);

		float oneMinusT = 1f - t;
		// Quadratic Bernstein form; at t = 0.5 the weights are 0.25, 0.5, 0.25.
		return	oneMinusT * oneMinusT * p0 + 2f * oneMinusT * t * p1 + t * t * p2;
	}

	/// <summary>
	/// Gets the first derivative (tangent) of a second order curve.
	/// </summary>
	/// <returns>The first derivative.</returns>
	/// <param name="p0">Start point.</param>
	/// <param name="p1">Control point.</param>
	/// <param name="p2">End point.</param>
	/// <param name="t">Time.</param>
	public static Vector3 GetFirstDerivative (Vector3 p0, Vector3 p1, Vector3 p2, float t) 
	{
		// Unlike the other overloads t is not clamped here, so values outside 0..1 extrapolate the
		// tangent.
		return 2f * (1f - t) * (p1 - p0) + 2f * t * (p2 - p1);
	}

	/// <summary>
	/// Gets a point on a 3 order Bezier curve.
	/// </summary>
	/// <returns>Point on curve.</returns>
	/// <param name="p0">Start point.</param>
	/// <param name="p1">First control point.</param>
	/// <param name="p2">Second control point.</param>
	/// <param name="p3">End point.</param>
	/// <param name="t">Parameter.</param>
	public static Vector3 GetPoint (Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		t = Mathf.Clamp01(t);
		float oneMinusT = 1f - t;
		// Cubic Bernstein form; at t = 0.5 the weights are 0.125, 0.375, 0.375, 0.125 and sum to
		// 1.
		return
			oneMinusT * oneMinusT * oneMinusT * p0 +
			3f * oneMinusT * oneMinusT * t * p1 +
			3f * oneMinusT * t * t * p2 +
			t * t * t * p3;
	}

	/// <summary>
	/// Gets the first derivative (tangent) of a third order curve.
	/// </summary>
	/// <returns>The first derivative.</returns>
	/// <param name="p0">Start point.</param>
	/// <param name="p1">First control point.</param>
	/// <param name="p2">Second control point.</param>
	/// <param name="p3">End point.</param>
	/// <param name="t">Parameter.</param>
	public static Vector3 GetFirstDerivative (Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		t = Mathf.Clamp01(t);
		float oneMinusT = 1f - t;
		// Derivative of the cubic; at t = 0 it is 3 * (p1 - p0), so the tangent at each end points
		// along its first handle.
		return
			3f * oneMinusT * oneMinusT * (p1 - p0) +
			6f * oneMinusT * t * (p2 - p1) +
			3f * t * t * (p3 - p2);
	}
}

namespace LanbeTia.Unity.Mmaf
{
	using UnityEngine;

	using System;

	/// <summary>
	/// Catmull-Rom spline through the supplied points, with one extra control point added at each
	/// end so the curve starts and ends on them.
	/// </summary>
	[Serializable]
	public class CRSpline : Curve
	{
		[SerializeField]
		Vector3[] m_Points;

		public CRSpline(params Vector3[] points)
		{
			m_Points = GenerateSpline(points);
		}

		public override int Count
		{
			get
			{
				return m_Points.Length;
			}
		}

		public override Vector3 Interpolate(float t)
		{
			// Return interpolate CR spline curve.
			t = Mathf.Clamp01(t);

			// Gets the correct index in points
			int numSections = m_Points.Length - 3;
			// Clamping to numSections - 1 keeps t = 1 in the last section, so currPt + 3 stays in
			// range. Example: 6 control points give 3 sections; t = 1 maps to section 2 with u =
			// 1.
			int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);

			// u is now relative to the current sector (from 0 to 1) 
			float u = t * numSections - currPt;

			if (currPt < 0 || currPt > m_Points.Length)
			{
				Debug.Log("Out of range!");
			}

			// Return interpolation.
			Vector3 a = m_Points[currPt];
			Vector3 b = m_Points[currPt + 1];
			Vector3 c = m_Points[currPt + 2];
			Vector3 d = m_Points[currPt + 3];
			// At u = 0 this returns b and at u = 1 it returns c, so each section runs between its
			// two middle control points.
			return .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
		}

		//this is the premiere formula for getting velocity at point 
		//of catmul-rom curve
		public override Vector3 Velocity(float t)
		{
			// Unlike Interpolate, t is not clamped here, so t outside 0 to 1 can index past the
			// array.
			int numSections = m_Points.Length - 3;
			int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);

			// u is now relative to the current sector (from 0 to 1) 
			float u = t * numSections - currPt;

			Vector3 a = m_Points[currPt];
			Vector3 b = m_Points[currPt + 1];
			Vector3 c = m_Points[currPt + 2];
			Vector3 d = m_Points[currPt + 3];
			// This is the derivative of the Interpolate polynomial with respect to u, not t;
			// divide by numSections to get it per unit t.
			return 1.5f * (-a + 3f * b - 3f * c + d) * (u * u) + (2f * a - 5f * b + 4f * c - d) * u + .5f * c - .5f * a;
		}

		/// <summary>
		/// Because the corner control points are duplicated to get the
		/// spline to pass all the way through them (see the 
		/// CatmullRom function), one is needed at the front and another at the
		/// end. 
		/// </summary>
		/// <param name="suppliedPath">Array of vectors.</param>
		/// <returns>Spline list, vectors.</returns>
		private static Vector3[] GenerateSpline(Vector3[] suppliedPath)
		{
			// Needs at least two supplied points; with fewer, the index-2 read below falls outside
			// the array.
			Vector3[] controlPoints = new Vector3[suppliedPath.Length + 2];

			Array.Copy(suppliedPath, 0, controlPoints, 1, suppliedPath.Length);

			// The start point is reflected through the first point, so the curve leaves it heading
			// toward the second. Example: (0,0,0) and (1,0,0) give (-1,0,0).
			controlPoints[0] = controlPoints[1] + (controlPoints[1] - controlPoints[2]);
			controlPoints[controlPoints.Length - 1] = controlPoints[controlPoints.Length - 2] + (controlPoints[controlPoints.Length - 2] - controlPoints[controlPoints.Length - 3]);

			//Is this a closed, continuous loop? If so, wrap the end control nodes so
			//that the curve goes all the way around without a sharp point or end.
			if (controlPoints[1] == controlPoints[controlPoints.Length - 2])
			{
				Vector3[] extendedControlPoints = new Vector3[controlPoints.Length];
				Array.Copy(controlPoints, extendedControlPoints, controlPoints.Length);
				// For a closed path, the end points take the neighbours across the seam, so the
				// tangent matches where the loop joins.
				extendedControlPoints[0] = extendedControlPoints[extendedControlPoints.Length - 3];
				extendedControlPoints[extendedControlPoints.Length - 1] = extendedControlPoints[2];
				controlPoints = new Vector3[extendedControlPoints.Length];
				Array.Copy(extendedControlPoints, controlPoints, extendedControlPoints.Length);
			}

			return controlPoints;
		}
	}
}

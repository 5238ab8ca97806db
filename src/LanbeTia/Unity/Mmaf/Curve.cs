namespace LanbeTia.Unity.Mmaf
{
	using UnityEngine;

	using System;

	[Serializable]
	public abstract class Curve
	{
		/*
		 * Number of points that make up the curve.
		 */
		public abstract int Count { get; }

		/*
		 * Interpolate position along curve t from 0.0 to 1.0.
		 */
		public abstract Vector3 Interpolate(float t);

		/*
		 * Velocity along the curve.
		 */
		public abstract Vector3 Velocity(float t);

		protected Curve()
		{
		}

		private int DrawSteps
		{
			// Ten line segments per point.
			get { return Count * 10; }
		}

		/// <summary>
		/// Both entry points currently build the same curve types, because preferSpline is not
		/// read.
		/// </summary>
		public static Curve Spline(params Vector3[] points)
		{
			return Create(points, true);
		}

		public static Curve Create(params Vector3[] points)
		{
			return Create(points, false);
		}

		private static Curve Create(Vector3[] points, bool preferSpline)
		{
			// Returns null for an empty list, so callers must check the result.
			if (points.Length == 0)
			{
				Debug.LogError("Cannot create curve with length of 0");
				return null;
			}

			// A single point cannot form a spline, so it becomes a fixed Point.
			if (points.Length == 1)
			{
				return new Point(points[0]);
			}

			return new CRSpline(points);
		}

		// Draw Curve in Scene view with gizmos.
		public void GizmoDraw(Color start, Color end)
		{
			Vector3 prev = this.Interpolate(0);
			for (int i = 1; i <= this.DrawSteps; i++)
			{
				float pm = (float)i / (float)this.DrawSteps;
				Gizmos.color = Color.Lerp(start, end, pm);

				Vector3 draw = this.Interpolate(pm);
				Gizmos.DrawLine(draw, prev);

				prev = draw;
			}
		}
	}
}

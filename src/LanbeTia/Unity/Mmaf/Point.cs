/*
 * Curve for one fixed position, which Curve.Create returns when given a single point.
 */
namespace LanbeTia.Unity.Mmaf
{
	using UnityEngine;

	using System;

	[Serializable]
	public class Point : Curve
	{
		[SerializeField]
		Vector3 m_Point;

		public Point(Vector3 point)
		{
			m_Point = point;
		}

		public override int Count
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// t is ignored, so any t, even outside 0 to 1, returns the stored point.
		/// </summary>
		public override Vector3 Interpolate(float t)
		{
			return m_Point;
		}

		public override Vector3 Velocity(float t)
		{
			return Vector3.zero;
		}
	}
}

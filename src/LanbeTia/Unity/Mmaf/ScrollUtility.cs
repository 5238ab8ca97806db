/*
 * Classifies a 2D vector by its dominant axis into a cardinal direction, optionally limited to one
 * axis. It also computes, per axis, a rubber-band scale that fades from 1 to 0 across an overflow
 * band beyond min/max, and a pull back toward the bounds scaled by a force.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
	public static class ScrollUtility {
		/// <summary>
		/// If direction is neither Horizontal nor Vertical, both axes are disabled, so the result
		/// is None.
		/// </summary>
		public static Direction GetDirection(this Vector2 vector, ScrollDirection direction) {
			return GetDirection(vector, direction == ScrollDirection.Horizontal, direction == ScrollDirection.Vertical);
		}

		public static Direction GetDirection(this Vector2 vector) {
			return GetDirection(vector, true, true);
		}

		/// <summary>
		/// The larger absolute component picks the axis, and equal magnitudes give None. For
		/// example, (-5,2) gives Left, but with only vertical enabled it gives None, since the
		/// vertical branch needs |y| &gt; |x|.
		/// </summary>
		private static Direction GetDirection(this Vector2 vector, bool horizontal, bool vertical) {
			if (Mathf.Abs(vector.x) > Mathf.Abs(vector.y)) {
				if (horizontal) {
					if (vector.x > 0) {
						return Direction.Right;
					} else if (vector.x < 0) {
						return Direction.Left;
					}
				}
			} else if (Mathf.Abs(vector.y) > Mathf.Abs(vector.x) && vertical) {
				if (vector.y > 0) {
					return Direction.Up;
				} else if (vector.y < 0) {
					return Direction.Down;
				}
			}
			return Direction.None;
		}

		// ReSharper disable UnusedMember.Global
		public static Vector2 ComputeScale(Vector2 pos, Vector2 min, Vector2 max, Vector2 overflow) {
			Vector2 scale = Vector2.one;
			if (!pos.x.IsInRange(min.x, 0)) {
				scale.x = ComputeScale(pos.x, min.x, max.x, overflow.x);
			}
			if (!pos.y.IsInRange(min.y, max.y)) {
				scale.y = ComputeScale(pos.y, min.y, max.y, overflow.y);
			}
			return scale;
		}

		public static Vector2 ComputePull(Vector2 pos, Vector2 min, Vector2 max, float pullForce) {
			Vector2 pull = Vector2.zero;
			pull.x = ComputePull(pos.x, min.x, max.x);
			pull.y = ComputePull(pos.y, min.y, max.y);
			return pull*pullForce;
		}

		/// <summary>
		/// InverseLerp clamps, so a runs 0→1 from min-overflow to min and b runs 0→1 from
		/// max+overflow to max. With min 0, max 10, overflow 4 and pos -2, a=0.5 and b=1, giving
		/// 0.5.
		/// </summary>
		private static float ComputeScale(float pos, float min, float max, float overflow) {
			float a = Mathf.InverseLerp(min - overflow, min, pos);
			float b = Mathf.InverseLerp(max + overflow, max, pos);
			return a*b;
		}

		/// <summary>
		/// Signed distance back inside: pos -3 with min 0 gives 3, pos 12 with max 10 gives -2, and
		/// inside gives 0.
		/// </summary>
		private static float ComputePull(float pos, float min, float max) {
			if (pos < min) {
				return min - pos;
			} else if (pos > max) {
				return max - pos;
			}
			return 0;
		}
		// ReSharper restore UnusedMember.Global
	}
}

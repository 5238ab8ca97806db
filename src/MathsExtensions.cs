using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Number helpers, called either as extensions (value.Clamp(0, 10)) or through the class
/// (MathsExtensions.Clamp(value, 0, 10)).
/// </summary>
public static class MathsExtensions {
    #region Min & Max

    public static int Min(this int a, int b) {
        return a < b ? a : b;
    }

    public static float Min(this float a, float b) {
        return a < b ? a : b;
    }

    public static int Max(this int a, int b) {
        return a > b ? a : b;
    }

    public static float Max(this float a, float b) {
        return a > b ? a : b;
    }

    /// <summary>
    /// The largest value in the list. An empty list throws, as Enumerable.Max does.
    /// </summary>
    public static int Highest(this List<int> values) {
        return values.Max();
    }

    #endregion

    #region Clamp

    public static int Clamp(this int value, int min, int max) {
        return value < min ? min : value > max ? max : value;
    }

    /// <summary>
    /// With no bounds given the value is clamped between 0 and 1.
    /// </summary>
    public static float Clamp(this float value, float min = 0f, float max = 1f) {
        return value < min ? min : value > max ? max : value;
    }

    /// <summary>
    /// Clamps each axis on its own.
    /// </summary>
    public static Vector2 Clamp(this Vector2 value, Vector2 min, Vector2 max) {
        return new Vector2(value.x.Clamp(min.x, max.x), value.y.Clamp(min.y, max.y));
    }

    /// <summary>
    /// Clamps an index to the list's range, 0 to Count - 1: for 3 items, -1 gives 0 and 5 gives 2.
    /// </summary>
    public static int Clamp(this int index, IList list) {
        return index.Clamp(0, list.Count - 1);
    }

    /// <summary>
    /// Wraps an index into the list's range, counting on from the start past the end and back
    /// from the end below 0: for 3 items, 4 gives 1 and -1 gives 2.
    /// </summary>
    public static int Wrap(this int index, IList list) {
        var wrapped = index % list.Count;
        return wrapped < 0 ? wrapped + list.Count : wrapped;
    }

    /// <summary>
    /// True when value lies between min and max, both included.
    /// </summary>
    public static bool IsInRange(this float value, float min, float max) {
        return value >= min && value <= max;
    }

    public static int Sign(this int value) {
        return Math.Sign(value);
    }

    #endregion

    #region Rounding

    /// <summary>
    /// Rounds to the number of decimal places given, halves to even: Round(2.25f, 1) gives 2.2.
    /// </summary>
    public static float Round(this float value, int digits) {
        return (float)Math.Round(value, digits);
    }

    /// <summary>
    /// Rounds to the nearest multiple of step: 44 to the nearest 10 gives 40, 45 gives 40 and 46
    /// gives 50 (halves go to the even multiple).
    /// </summary>
    public static float RoundToNearest(this float value, float step) {
        return Mathf.Round(value / step) * step;
    }

    /// <summary>
    /// Rounds up to the next multiple of step: 79.2 up to 5 gives 80; a multiple stays as it is.
    /// </summary>
    public static float RoundUpTo(this float value, float step) {
        return Mathf.Ceil(value / step) * step;
    }

    #endregion
}

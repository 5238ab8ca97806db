/*
 * Vector helpers for scrolling. They classify a drag vector as a direction, optionally limited to
 * one axis, and compute a stretch scale and a pull-back vector for a position outside its bounds.
 */
using UnityEngine;

public static class ScrollUtility
{
    public static Direction GetDirection(this Vector2 vector, ScrollDirection direction)
    {
        return vector.GetDirection(
            direction == ScrollDirection.Horizontal,
            direction == ScrollDirection.Vertical
            );
    }

    public static Direction GetDirection(this Vector2 vector)
    {
        return vector.GetDirection(true, true);
    }

    /// <summary>
    /// The axis with the larger magnitude decides the result. Equal magnitudes, a zero vector or a
    /// disabled dominant axis give None, e.g. (3, -5) gives Down but gives None when only
    /// horizontal is enabled.
    /// </summary>
    private static Direction GetDirection(this Vector2 vector, bool horizontal, bool vertical)
    {
        if (Mathf.Abs(vector.x) > Mathf.Abs(vector.y))
        {
            if (horizontal)
            {
                if (vector.x > 0)
                    return Direction.Right;
                else if (vector.x < 0)
                    return Direction.Left;
            }
        }
        else if (Mathf.Abs(vector.y) > Mathf.Abs(vector.x))
        {
            if (vertical)
            {
                if (vector.y > 0)
                    return Direction.Up;
                else if (vector.y < 0)
                    return Direction.Down;
            }
        }

        return Direction.None;
    }

    /// <summary>
    /// Each axis scales to 1 while inside its range and tapers towards 0 as the position overshoots
    /// by up to the overflow.
    /// </summary>
    public static Vector2 ComputeScale(Vector2 pos, Vector2 min, Vector2 max, Vector2 overflow)
    {
        Vector2 scale = Vector2.one;

        if (!pos.x.IsInRange(min.x, 0))
            scale.x = ComputeScale(pos.x, min.x, max.x, overflow.x);

        if (!pos.y.IsInRange(min.y, max.y))
            scale.y = ComputeScale(pos.y, min.y, max.y, overflow.y);

        return scale;
    }

    public static Vector2 ComputePull(Vector2 pos, Vector2 min, Vector2 max, float pullForce)
    {
        Vector2 pull = Vector2.zero;

        pull.x = ComputePull(pos.x, min.x, max.x);
        pull.y = ComputePull(pos.y, min.y, max.y);

        return pull * pullForce;
    }

    private static float ComputeScale(float pos, float min, float max, float overflow)
    {
        // With min 0, overflow 10 and pos -5, left is 0.5; right is clamped to 1 because pos is
        // below max, so the product is 0.5.
        float left = Mathf.InverseLerp(min - overflow, min, pos);
        float right = Mathf.InverseLerp(max + overflow, max, pos);

        return left * right;
    }

    private static float ComputePull(float pos, float min, float max)
    {
        // Returns the signed distance back to the nearest bound, e.g. pos -5 with min 0 gives 5,
        // and pos 12 with max 10 gives -2.
        if (pos < min)
            return min - pos;
        else if (pos > max)
            return max - pos;

        return 0;
    }
}

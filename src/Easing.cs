using UnityEngine;

/// <summary>
/// The easing curves behind EaseType.
/// </summary>
public static class Easing
{
    /// <summary>
    /// The value between from and to at progress t (0 to 1) along the curve: t 0 gives from and t 1
    /// gives to, whatever the curve.
    /// </summary>
    public static float Ease(EaseType type, float from, float to, float t)
    {
        return from + (to - from) * Evaluate(type, t);
    }

    private static float Evaluate(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.QuadIn: return t * t;
            case EaseType.QuadOut: return t * (2f - t);
            case EaseType.QuadInOut: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case EaseType.CubicOut: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
            case EaseType.SineInOut: return 0.5f - 0.5f * Mathf.Cos(Mathf.PI * t);
            case EaseType.CircOut: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            default: return t;
        }
    }
}

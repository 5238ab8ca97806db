/*
 * Base for curves sampled by t from 0 to 1, with a factory that picks the concrete type from the
 * point count and a gizmo drawer.
 */
using UnityEngine;

[System.Serializable]
public abstract class Curve
{
  private int DrawSteps
  {
    get { return Count * 10; }
  }

  public abstract int Count { get; }

  public static Curve Spline(params Vector3[] points)
  {
    return Create(points, true);
  }

  public static Curve Create(params Vector3[] points)
  {
    return Create(points, false);
  }

  static Curve Create(Vector3[] points, bool preferSpline)
  {
    // Zero points logs an error and returns null, one point gives a fixed Point, and two or more
    // give a CRSpline.
    if (points.Length == 0)
    {
      Debug.LogError("Cannot create curve with length of 0");
      return null;
    }
    else if (points.Length == 1)
    {
      return new Point(points[0]);
    }
    else
    {
      return new CRSpline(points);
    }
  }

  public abstract Vector3 Interpolate(float t);
  public abstract Vector3 Velocity(float t);

  public void GizmoDraw(Color start, Color end)
  {
    Vector3 tempPoint = Interpolate(0);
    // Draws Count times 10 segments; a CRSpline built from 3 points stores 5, so 50 segments blend
    // from start to end colour.
    for (int i = 1; i <= DrawSteps; i++)
    {
      float delta = i / (float)DrawSteps;
      Gizmos.color = Color.Lerp(start, end, delta);
      Vector3 interPoint = Interpolate(delta);
      Gizmos.DrawLine(interPoint, tempPoint);
      tempPoint = interPoint;
    }
  }
}

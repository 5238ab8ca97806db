/*
 * Single-position curve: any t gives the stored point, velocity is zero and Count is one.
 */
using UnityEngine;

[System.Serializable]
public class Point : Curve
{
  public Point(Vector3 point)
  {
    m_Point = point;
  }

  public override int Count
  {
    get { return 1; }
  }
  public override Vector3 Interpolate(float t)
  {
    return m_Point;
  }

  public override Vector3 Velocity(float t)
  {
    return Vector3.zero;
  }

  [SerializeField]
  private Vector3 m_Point;
}

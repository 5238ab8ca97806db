/*
 * Catmull-Rom curve through the supplied points. The constructor pads them with one phantom
 * control point at each end, and Interpolate and Velocity find the section that t falls in and
 * evaluate the cubic there.
 */
using UnityEngine;

[System.Serializable]
public class CRSpline : Curve
{
  [SerializeField]
  private Vector3[] m_Points;

  public CRSpline(params Vector3[] points)
  {
    m_Points = GenerateSpline(points);
  }

  public override int Count
  {
    get { return m_Points.Length; }
  }
  public override Vector3 Interpolate(float t)
	{
    t = Mathf.Clamp01(t);
    int numSections = m_Points.Length - 3;
    // Sections are stored points minus 3; with 4 supplied points (6 stored, 3 sections), t 0.5
    // gives section 1 with u 0.5, and t 1 is capped to section 2 with u 1.
    int currentPoint = Mathf.Min(Mathf.FloorToInt(t * (float)numSections), numSections - 1);
    float u = t * (float)numSections - (float)currentPoint;

    if (currentPoint < 0 || currentPoint > m_Points.Length)
    {
      Debug.Log("Out of range!");
    }

    Vector3 p0 = m_Points[currentPoint];
    Vector3 p1 = m_Points[currentPoint + 1];
    Vector3 p2 = m_Points[currentPoint + 2];
    Vector3 p3 = m_Points[currentPoint + 3];
    return 0.5f * ((-p0 + 3 * p1 - 3 * p2 + p3) * (u * u * u) + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (-p0 + p2) * u + 2 * p1);
	}

  public override Vector3 Velocity(float t)
  {
    int numSections = m_Points.Length - 3;
    int currentPoint = Mathf.Min(Mathf.FloorToInt(t * (float)numSections), numSections - 1);
    float u = t * (float)numSections - currentPoint;

    Vector3 p0 = m_Points[currentPoint];
    Vector3 p1 = m_Points[currentPoint + 1];
    Vector3 p2 = m_Points[currentPoint + 2];
    Vector3 p3 = m_Points[currentPoint + 3];
    // Derivative of Interpolate's cubic with respect to u within the section, not scaled by the
    // section count; t is not clamped here.
    return 1.5f * (-p0 + 3 * p1 - 3 * p2 + p3) * (u * u) + (2 * p0 - 5 * p1 + 4 * p2 - p3) * u + 0.5f * p2 - 0.5f * p0;
  }

  private static Vector3[] GenerateSpline(Vector3[] suppliedPath)
  {
    Vector3[] vector3s = new Vector3[suppliedPath.Length + 2];
    System.Array.Copy(suppliedPath, 0, vector3s, 1, suppliedPath.Length);
    // The phantom start is the second point mirrored through the first, e.g. (0,0,0),(1,0,0) gives
    // (-1,0,0); the end is mirrored the same way.
    vector3s[0] = vector3s[1] + (vector3s[1] - vector3s[2]);
    vector3s[vector3s.Length - 1] = vector3s[vector3s.Length - 2] + (vector3s[vector3s.Length - 2] - vector3s[vector3s.Length - 3]);
    
    // When the first and last supplied points match, the phantoms take the neighbours across the
    // seam so the closed loop joins smoothly.
    if (vector3s[1] == vector3s[vector3s.Length - 2])
    {
      Vector3[] tmpLoopSpline = new Vector3[vector3s.Length];
      System.Array.Copy(vector3s, tmpLoopSpline, vector3s.Length);
      tmpLoopSpline[0] = tmpLoopSpline[tmpLoopSpline.Length - 3];
      tmpLoopSpline[tmpLoopSpline.Length - 1] = tmpLoopSpline[2];
      vector3s = new Vector3[tmpLoopSpline.Length];
      System.Array.Copy(tmpLoopSpline, vector3s, tmpLoopSpline.Length);
    }
    return vector3s;
  }
}

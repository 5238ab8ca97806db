using UnityEngine;

/// <summary>
/// Points are laid out as anchor, handle, handle, anchor, ... with anchors at multiples of 3; 4
/// points make one curve, 7 make two. m_Modes holds one entry per anchor.
/// </summary>
public class BezierSpline : MonoBehaviour
{
	/// <summary>
	/// Array of control points.
	/// </summary>
	[SerializeField]
	Vector3[] m_Points;

	/// <summary>
	/// Array of control point modes (one for each curve).
	/// </summary>
	[SerializeField]
	TangentMode[] m_Modes;

	/// <summary>
	/// Whether to loop the spline.
	/// </summary>
	[SerializeField]
	bool m_Loop;

	/// <summary>
	/// Curve used to control the rate at which control point changes occur.
	/// </summary>
	[SerializeField]
	AnimationCurve m_Curve = AnimationCurve.Linear(0f, 0f, 2f, 1f);

	/// <summary>
	/// Gets the duration of the path.
	/// </summary>
	/// <value>The duration.</value>
	public float Duration
	{
		get
		{
			return m_Curve.GetDuration();
		}
	}

	/// <summary>
	/// Gets the number of (cubic) curves in the spline.
	/// </summary>
	/// <value>Number of curves.</value>
	public int CurveCount 
	{
		get 
		{
			// For example, 10 points give (10 - 1) / 3 = 3 curves.
			return (m_Points.Length - 1) / 3;
		}
	}

	/// <summary>
	/// Gets the number of control points in the spline.
	/// </summary>
	/// <value>Number of points.</value>
	public int PointCount
	{
		get 
		{
			return m_Points.Length;
		}
	}
	
	/// <summary>
	/// Gets whether the spline loops.
	/// </summary>
	/// <value>The is loop.</value>
	public bool IsLoop
	{
		get 
		{
			return m_Loop;
		}
	}

	/// <summary>
	/// Sets whether the spline loops.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void SetLoop(bool state)
	{
		m_Loop = state;
		if(state)
		{
			// Copying the first mode and re-setting point 0 makes the last anchor equal the first
			// and applies the mode across the seam.
			m_Modes[m_Modes.Length - 1] = m_Modes[0];
			SetControlPoint(0, m_Points[0]);
		}
	}

	/// <summary>
	/// Gets the control point at the specified index.
	/// </summary>
	/// <returns>Control point.</returns>
	/// <param name="index">Index.</param>
	public Vector3 GetControlPoint(int index)
	{
		return m_Points[index];
	}

	/// <summary>
	/// Gets the control point in world coordinates.
	/// </summary>
	/// <returns>The world point.</returns>
	/// <param name="index">Index.</param>
	public Vector3 GetWorldPoint(int index)
	{
		return transform.TransformPoint(GetControlPoint(index));
	}
	
	/// <summary>
	/// Sets the control point at the specified index.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="point">Point.</param>
	public void SetControlPoint(int index, Vector3 point)
	{
		// Moving an anchor carries its neighbouring handles by the same delta so the curve shape
		// around it is kept.
		if (index % 3 == 0) 
		{
			Vector3 delta = point - m_Points[index];
			if (m_Loop) 
			{
				if (index == 0) 
				{
					m_Points[1] += delta;
					// In a loop the first and last anchors are the same point, so both seam
					// handles and the last anchor move with index 0.
					m_Points[m_Points.Length - 2] += delta;
					m_Points[m_Points.Length - 1] = point;
				}
				else if (index == m_Points.Length - 1) 
				{
					m_Points[0] = point;
					m_Points[1] += delta;
					m_Points[index - 1] += delta;
				}
				else 
				{
					m_Points[index - 1] += delta;
					m_Points[index + 1] += delta;
				}
			}
			else 
			{
				if (index > 0) 
				{
					m_Points[index - 1] += delta;
				}
				
				if (index + 1 < m_Points.Length) 
				{
					m_Points[index + 1] += delta;
				}
			}
		}

		// Assigned after the neighbours are shifted, since delta was taken from the old value.
		m_Points[index] = point;
		EnforceMode(index);
	}

	/// <summary>
	/// Sets the control point in world space.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="point">Point.</param>
	public void SetWorldPoint(int index, Vector3 point)
	{
		SetControlPoint(index, transform.InverseTransformPoint(point));
	}
	
	/// <summary>
	/// Gets the control point mode at the specified index.
	/// </summary>
	/// <returns>Control point mode.</returns>
	/// <param name="index">Index.</param>
	public TangentMode GetControlPointMode(int index)
	{
		// A handle shares the mode of its nearest anchor: indices 2, 3 and 4 all map to mode 1.
		return m_Modes[(index + 1) / 3];
	}

	/// <summary>
	/// Sets the control point mode.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="mode">Mode.</param>
	public void SetControlPointMode(int index, TangentMode mode)
	{
		int modeIndex = (index + 1) / 3;
		m_Modes[modeIndex] = mode;
		if (m_Loop)
		{
			if (modeIndex == 0) 
			{
				// Loop keeps the two seam modes equal, since they describe one anchor.
				m_Modes[m_Modes.Length - 1] = mode;
			}
			else if (modeIndex == m_Modes.Length - 1) 
			{
				m_Modes[0] = mode;
			}
		}
		
		EnforceMode(index);
	}

	/// <summary>
	/// Samples the spline at a parameter on the range 0-1.
	/// </summary>
	/// <returns>Point on spline.</returns>
	/// <param name="time">Parameter.</param>
	public Vector3 Sample(float time)
	{
		if(m_Points.Length < 4)
		{
			// Fewer than 4 points cannot form a cubic, so the first point is returned.
			return transform.TransformPoint(m_Points[0]);
		}

		int i;
		// Time is remapped by the curve first, so callers pass raw time, not a 0..1 parameter.
		time = m_Curve.Evaluate(time);
		if (time >= 1f) 
		{
			time = 1f;
			// Uses the last curve at t = 1 so index i + 3 stays in range.
			i = m_Points.Length - 4;
		}
		else 
		{
			// For example, with 3 curves a parameter of 0.5 gives 1.5: curve 1 (points 3 to 6) at
			// local t 0.5.
			time = Mathf.Clamp01(time) * CurveCount;
			i = (int)time;
			time -= i;
			i *= 3;
		}

		var pos = Bezier.GetPoint(m_Points[i], m_Points[i + 1], m_Points[i + 2], m_Points[i + 3], time);
		return transform.TransformPoint(pos);
	}
	
	/// <summary>
	/// Adds a curve to the spline.
	/// </summary>
	public void AddCurve() 
	{
		Vector3 point = m_Points[m_Points.Length - 1];
		System.Array.Resize(ref m_Points, m_Points.Length + 3);
		// New points are placed 20 units apart along z from the previous end point.
		point.z += 20f;
		m_Points[m_Points.Length - 3] = point;
		point.z += 20f;
		m_Points[m_Points.Length - 2] = point;
		point.z += 20f;
		m_Points[m_Points.Length - 1] = point;
		
		System.Array.Resize(ref m_Modes, m_Modes.Length + 1);
		m_Modes[m_Modes.Length - 1] = m_Modes[m_Modes.Length - 2];
		// Enforces the mode at the former end anchor, which is now an interior joint.
		EnforceMode(m_Points.Length - 4);
		
		if (m_Loop) 
		{
			// In a loop the new end anchor is snapped back onto the first point.
			m_Points[m_Points.Length - 1] = m_Points[0];
			m_Modes[m_Modes.Length - 1] = m_Modes[0];
			EnforceMode(0);
		}
	}

	/// <summary>
	/// Removes a curve from the spline.
	/// </summary>
	public void RemoveCurve() 
	{
		if(m_Points.Length > 3 && m_Modes.Length > 1)
		{
			if(m_Loop)
			{
				// Moves point 0 into the slot that becomes the last anchor after the resize, so
				// the loop stays closed.
				m_Points[m_Points.Length - 4] = m_Points[0];
				m_Modes[m_Modes.Length - 2] = m_Modes[0];
				EnforceMode(0);
			}

			System.Array.Resize(ref m_Points, m_Points.Length - 3);
			System.Array.Resize(ref m_Modes, m_Modes.Length - 1);
		}
	}

	/// <summary>
	/// Reverses the curve.
	/// </summary>
	public void Reverse()
	{
		System.Array.Reverse(m_Points);
		System.Array.Reverse(m_Modes);
	}

	/// <summary>
	/// Resets points to default values.
	/// </summary>
	public void Reset () 
	{
		m_Points = new [] 
		{
			new Vector3(0f, 100f, 0f),
			new Vector3(0f, 100f, 20f),
			new Vector3(0f, 100f, 40f),
			new Vector3(0f, 100f, 60f)
		};

		m_Modes = new [] 
		{
			TangentMode.Mirrored,
			TangentMode.Mirrored
		};
	}

	/// <summary>
	/// Enforces the mode of controls points given index of controlling point.
	/// </summary>
	/// <param name="index">Index.</param>
	void EnforceMode(int index)
	{
		int modeIndex = (index + 1) / 3;
		TangentMode mode = m_Modes[modeIndex];

		// Free anchors and, without a loop, the two end anchors have no opposite handle to
		// constrain.
		if (mode == TangentMode.Free || (!m_Loop && (modeIndex == 0 || modeIndex == m_Modes.Length - 1))) 
		{
			return;
		}
		
		int middleIndex = modeIndex * 3;
		int fixedIndex, enforcedIndex;

		// The handle just edited stays fixed and the opposite one is adjusted; editing the anchor
		// itself keeps the left handle fixed.
		if (index <= middleIndex) 
		{
			fixedIndex = middleIndex - 1;
			if (fixedIndex < 0) 
			{
				// Wraps across the loop seam: before point 0 comes the handle before the last
				// anchor.
				fixedIndex = m_Points.Length - 2;
			}

			enforcedIndex = middleIndex + 1;
			if (enforcedIndex >= m_Points.Length) 
			{
				enforcedIndex = 1;
			}
		}
		else 
		{
			fixedIndex = middleIndex + 1;
			if (fixedIndex >= m_Points.Length) 
			{
				fixedIndex = 1;
			}

			enforcedIndex = middleIndex - 1;
			if (enforcedIndex < 0) 
			{
				enforcedIndex = m_Points.Length - 2;
			}
		}

		Vector3 middle = m_Points[middleIndex];
		Vector3 ctrlVector = middle - m_Points[fixedIndex];

		if (mode == TangentMode.Aligned)
		{
			// Aligned keeps the enforced handle's own length and only turns it; Mirrored also
			// copies the length.
			ctrlVector = ctrlVector.normalized * Vector3.Distance(middle, m_Points[enforcedIndex]);
		}

		m_Points[enforcedIndex] = middle + ctrlVector;	
	}
}

using UnityEngine;

/// <summary>
/// Axes held at zero: a locked axis of a vector is cleared, the others pass through.
/// </summary>
[System.Serializable]
public class AxisLock
{
	// Inspector
	[SerializeField] private bool m_LockX;
	[SerializeField] private bool m_LockY;
	[SerializeField] private bool m_LockZ;

	// Public
	public AxisLock(bool x, bool y, bool z)
	{
		m_LockX = x;
		m_LockY = y;
		m_LockZ = z;
	}

	public Vector3 Lock(Vector3 vector)
	{
		vector.x = m_LockX ? 0f : vector.x;
		vector.y = m_LockY ? 0f : vector.y;
		vector.z = m_LockZ ? 0f : vector.z;

		return vector;
	}
}

/*
 * Produces a direction in which each axis either keeps the stored component or is replaced with a
 * fresh Utilities.GetRandom value between -1 and 1.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

[System.Serializable]
public class AxisDirection
{
	// Inspector
	[SerializeField] private bool m_SpecifyX;
	[SerializeField] private bool m_SpecifyY;
	[SerializeField] private bool m_SpecifyZ;
	[SerializeField] private Vector3 m_Direction;

	// Public
	public AxisDirection(Vector3 direction, bool x, bool y, bool z)
	{
		m_Direction = direction;

		m_SpecifyX = x;
		m_SpecifyY = y;
		m_SpecifyZ = z;
	}

	public Vector3 GetDirection()
	{
		Vector3 result = m_Direction;

		// Each unspecified axis draws its own random value, so with only x specified a stored
		// (0.5, 0, 0) can come back as (0.5, -0.3, 0.8).
		result.x = m_SpecifyX ? result.x : GetRandom();
		result.y = m_SpecifyY ? result.y : GetRandom();
		result.z = m_SpecifyZ ? result.z : GetRandom();

		return result;
	}

	// Privates
	private static float GetRandom()
	{
		return Utilities.GetRandom(-1f, 1f);
	}
}

/*
 * Particle value that follows one curve over normalised lifetime or, as a range, picks a random
 * value between two curves at that point.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

[System.Serializable]
public class ParticleRange 
{
	// Inspector
	[SerializeField] private AnimationCurve m_Min;
	[SerializeField] private AnimationCurve m_Max;
	[SerializeField] private bool m_IsRange;

	// Public
	public ParticleRange(float min, float max)
	{
		m_Min = AnimationCurve.Linear(0f, min, 1f, min);
		m_Max = AnimationCurve.Linear(0f, max, 1f, max);
		m_IsRange = true;
	}

	/// <summary>
	/// A single value builds two equal flat curves and turns off the range, so GetValue returns
	/// that value unchanged.
	/// </summary>
	public ParticleRange(float value) : this(value, value)
	{
		m_IsRange = false;
	}

	public float GetValue(float t)
	{
		float min = m_Min.Evaluate(t);

		if(m_IsRange)
		{
			float max = m_Max.Evaluate(t);
			return Utilities.GetRandom(min, max);
		}

		return min;
	}
}

using UnityEngine;

/// <summary>
/// Base for pooled objects that must be set up before their first use: ObjectPool calls
/// ForceAwake, and Unity may call Awake later, yet Awaken runs only once.
/// </summary>
public abstract class ForceAwakeMono : MonoBehaviour, IWakeable
{
	private bool m_Awake;

	public void ForceAwake()
	{
		Awake();
	}

	protected virtual void Awake()
	{
		if (m_Awake)
		{
			return;
		}

		m_Awake = true;
		Awaken();
	}

	/// <summary>
	/// Finds the children and sets the object up.
	/// </summary>
	protected abstract void Awaken();
}

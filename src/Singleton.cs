using UnityEngine;

/// <summary>
/// Singleton.
/// </summary>
public abstract class Singleton<T> where T : class, new()
{
	/// <summary>
	/// There is one instance for each closed generic type T.
	/// </summary>
	static private T m_Instance = null;

	protected Singleton()
	{
		Construct();
	}

	/// <summary>
	/// Gets a value indicating whether this singleton is alive.
	/// </summary>
	/// <value><c>true</c> if this instance is alive; otherwise, <c>false</c>.</value>
	static public bool IsAlive
	{
		get { return m_Instance != null; }
	}

	/// <summary>
	/// Gets an instance of this singleton.
	/// </summary>
	/// <value>The instance.</value>
	static public T Instance 
	{
		get 
		{
			if (m_Instance == null)
			{
				// Created lazily on first access through T's public parameterless constructor.
				m_Instance = new T();
			}

			return m_Instance;
		}
	}

	protected virtual void Construct() { }

	/// <summary>
	/// Destroy the singleton.
	/// </summary>
	public void Destroy()
	{
		// Clears only the static reference, so the next Instance access creates a new T.
		m_Instance = null;
	}
}

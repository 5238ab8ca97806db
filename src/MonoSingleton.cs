using UnityEngine;

/// <summary>
/// Mono based singleton abstraction.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : Component 
{
	const string ParentName = "Singletons";
	static T m_Instance = null;
	
	/// <summary>
	/// Gets whether the instance is alive or not.
	/// </summary>
	public static bool IsAlive
	{
		get { return m_Instance != null; }
	}

	/// <summary>
	/// Gets the instance.
	/// </summary>
	public static T Instance 
	{
		get 
		{
			if (m_Instance == null)
			{
				var go = new GameObject(typeof(T).Name);
				// Parents the instance under the persistent Singletons object, so it survives
				// scene loads.
				go.transform.parent = GetParent();
				m_Instance = go.AddComponent<T>();
			}
			
			return m_Instance;
		}
	}

	/// <summary>
	/// Destroy the singleton.
	/// </summary>
	public void Destroy()
	{
		// Destroys whatever instance the static field holds; it throws when no instance exists.
		MonoBehaviour.Destroy(m_Instance.gameObject);
		m_Instance = null;
	}

	/// <summary>
	/// Gets the parent used for spawned mono singletons.
	/// </summary>
	public static Transform GetParent()
	{
		// Looks up the parent by name among active objects, so any active object named
		// "Singletons" is reused as the parent.
		var parent = GameObject.Find(ParentName);

		if (parent == null)
		{
			parent = new GameObject(ParentName);
			parent.AddComponent<PersistentObject>();
		}

		return parent.transform;
	}
}

using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Prefab singleton.
/// </summary>
public abstract class PrefabSingleton<T> : MonoBehaviour where T : Component
{
	/// <summary>
	/// The instance.
	/// </summary>
	static T m_Instance;

	/// <summary>
	/// Gets the path to prefabe object with a T component
	/// </summary>
	static string PrefabPath { get { return "Prefabs/Singletons/" + typeof(T).Name; } }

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
				// Loads the prefab by type name, so a T named Foo loads "Prefabs/Singletons/Foo".
				m_Instance = Utilities.Clone<T>(PrefabPath);

				// Parents the instance under the shared persistent Singletons object, so it
				// survives scene loads.
				m_Instance.transform.SetParent(MonoSingleton<T>.GetParent());
			}

			return m_Instance;
		}
	}

	/// <summary>
	/// Destroy the singleton.
	/// </summary>
	public void Destroy()
	{
		Debug.Log("Destroying singleton of type: " + typeof(T).Name);
		// Destroys whatever instance the static field holds, whichever object this is called on;
		// it throws when no instance exists.
		MonoBehaviour.Destroy(m_Instance.gameObject);
		m_Instance = null;
	}
}

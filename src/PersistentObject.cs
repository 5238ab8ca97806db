using UnityEngine;

public class PersistentObject : MonoBehaviour
{
	/// <summary>
	/// Initializes this instance.
	/// </summary>
	private void Awake()
	{
		// Keeps this object and its children alive across scene loads.
		UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
	}
}

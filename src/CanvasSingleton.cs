using UnityEngine;

/// <summary>
/// Canvas singleton: the access point the namespaced screens use for the singletons that show on
/// their own canvas (Dialogger, Server, Toaster, MinigameManager). The instance is the prefab
/// singleton's, so CanvasSingleton&lt;T&gt;.Instance and PrefabSingleton&lt;T&gt;.Instance are the
/// same object.
/// </summary>
public abstract class CanvasSingleton<T> : CanvasSingletonMono where T : Component
{
	/// <summary>
	/// Gets the instance, loading it from its prefab on first access.
	/// </summary>
	static public T Instance
	{
		get { return PrefabSingleton<T>.Instance; }
	}
}

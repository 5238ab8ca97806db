using UnityEngine;

/// <summary>
/// The persistent "Singletons" object that singletons and plug-in objects are parented under.
/// </summary>
public static class SingletonParent
{
	/// <summary>
	/// Gets the parent, creating it when missing; the same object MonoSingleton and PrefabSingleton
	/// use.
	/// </summary>
	public static Transform GetParent()
	{
		return MonoSingleton<PersistentObject>.GetParent();
	}
}

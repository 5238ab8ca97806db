using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//-----------------------------------------------//
/// Represents a collection of pools, each designaged to a type.
//-----------------------------------------------//
public class TypedPool : Pool
{
	/// <summary>
	/// The typed pools association
	/// </summary>
	private Dictionary<string, Pool> m_Pools;

	//-----------------------------------------------//
	/// One-time initializer.
	//-----------------------------------------------//
	void Awake()
	{
		// Create a list of pools
		m_Pools = new Dictionary<string, Pool>();

		// Find all pool types
		var pools = transform.FindComponents<Pool>();

		// Populate the dictionary, assume name of component matches name of type
		pools.ForEach(p => m_Pools.Add(p.name, p));
	}

	//-----------------------------------------------//
	/// Get the next pooled object of the given type.
	//-----------------------------------------------//
	public override GameObject GetNext(Type type)
	{
		// Throws InvalidOperationException when no pool matches the type or any of its base types.
		return GetPool(type).GetNext(type);
	}

	//-----------------------------------------------//
	/// Return the specified object from the given type.
	//-----------------------------------------------//
	public override void Return(GameObject go, Type type)
	{
		// Pass the same type that was used for GetNext, so the object goes back to the pool that
		// issued it.
		GetPool(type).Return(go, type);
	}

	//-----------------------------------------------//
	/// Removes at index
	//-----------------------------------------------//
	public override void RemoveAtIndex(int index) { }

	//-----------------------------------------------//
	/// Gets the pool matching the given type from dictionary.
	//-----------------------------------------------//
	private Pool GetPool(Type type)
	{
		// If a pool of this type exists...
		var pool = GetPool(type.Name);

		// Walks the inheritance chain by short type name, so a pool named after a base class
		// serves all of its subclasses; namespaces are not told apart.
		if (pool != null)
		{
			// ...cool, return it
			return pool;
		}
		// If this is a subclass...
		else if (type.BaseType != null)
		{
			// ...try again using the parent class
			return GetPool(type.BaseType);
		}
		// Otherwise...
		else
		{
			// ...out of options, throw an exception
			throw new InvalidOperationException("There is no pool matching type: " + type);
		}
	}

	//-----------------------------------------------//
	/// Gets the pool matching the given type name from dictionary.
	//-----------------------------------------------//
	private Pool GetPool(string name)
	{
		// Keys are the GameObject names of the pools found in Awake, and two pools with the same
		// name make Dictionary.Add throw there.
		return m_Pools.ContainsKey(name) ? m_Pools[name] : null;
	}
}

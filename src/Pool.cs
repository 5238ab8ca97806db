using System;
using UnityEngine;

//-----------------------------------------------//
/// Base class for pools of objects.
//-----------------------------------------------//
public abstract class Pool : MonoBehaviour
{
	//-----------------------------------------------//
	/// Get the next pooled object.
	//-----------------------------------------------//
	public abstract GameObject GetNext(Type type);

	//-----------------------------------------------//
	/// Return the specified object.
	//-----------------------------------------------//
	public abstract void Return(GameObject go, Type type);

	//-----------------------------------------------//
	/// Removes at index.
	//-----------------------------------------------//
	public abstract void RemoveAtIndex(int index);
}

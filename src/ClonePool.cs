using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

//-----------------------------------------------//
/// Pools clones of a given object.
//-----------------------------------------------//
public class ClonePool : Pool
{
	/// <summary>
	/// The object to pool the clones of
	/// </summary>
	[SerializeField] private GameObject m_Clone;

	//-----------------------------------------------//
	/// Get the next pooled object.
	//-----------------------------------------------//
	public override GameObject GetNext(Type type)
	{
		// Each call makes a fresh clone of the template and ignores the type, so no object is ever
		// reused.
		return m_Clone.Clone();
	}

	//-----------------------------------------------//
	/// Return the specified object.
	//-----------------------------------------------//
	public override void Return(GameObject go, Type type)
	{
		// Returned objects are destroyed rather than kept.
		GameObject.Destroy(go);
	}

	//-----------------------------------------------//
	/// Removes at index.
	//-----------------------------------------------//
	public override void RemoveAtIndex(int index)
	{
		// Doesn't matter
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A pool of objects.
/// </summary>
public class ObjectPool : Pool
{
	/// <summary>
	/// Wraps one child of the pool's transform. Each child must carry an IWakeable component, or
	/// the constructor throws when it calls ForceAwake.
	/// </summary>
	[Serializable]
	class PoolObject
	{
		GameObject m_Object;
		Transform m_Transform;
		Transform m_Parent;
		public int Index { get { return m_Index; } }
		int m_Index;
		public bool Used { get; private set; }

		public PoolObject(Transform parent, int index)
		{
			m_Transform = parent.GetChild(index);
			m_Object = m_Transform.gameObject;
			var wakeable = m_Object.GetComponent<IWakeable>();
			wakeable.ForceAwake();
			m_Parent = parent;
			m_Index = index;
			// Every entry starts out returned: reparented, at the local origin, inactive and
			// unused.
			Return();
		}

		/// <summary>
		/// Matches the given object?
		/// </summary>
		/// <returns><c>true</c>, if object was matchesed, <c>false</c> otherwise.</returns>
		/// <param name="go">Go.</param>
		public bool MatchesObject(GameObject go)
		{
			return m_Object == go;
		}

		/// <summary>
		/// Use the pooled object.
		/// </summary>
		public GameObject Use()
		{
			Used = true;

			return m_Object;
		}

		/// <summary>
		/// Return the pooled object.
		/// </summary>
		public void Return()
		{
			m_Transform.SetParent(m_Parent, false);
			m_Transform.localPosition = Vector3.zero;
			// The name is the one-based index, so the child at index 0 is named "1".
			m_Object.name = (m_Index + 1).ToString("N0");
			m_Object.SetActive(false);
			Used = false;
		}
	}

	private List<PoolObject> m_Pool;

	public int Count { get { return m_Pool.Count; } }

	/// <summary>
	/// Init
	/// </summary>
	void Awake()
	{
		Refresh();
	}

	/// <summary>
	/// Refresh pool.
	/// </summary>
	public void Refresh()
	{
		var count = transform.childCount;

		// Rebuilds from the current children and drops the old list, so every Used flag is reset.
		m_Pool = new List<PoolObject>(count);

		for (int i = 0; i < count; i++)
		{
			m_Pool.Add(new PoolObject(transform, i));
		}
	}

	/// <summary>
	/// Get the next pooled object.
	/// </summary>
	/// <returns>
	/// The next.
	/// </returns>
	/// <param name='type'>
	/// Type.
	/// </param>
	public override GameObject GetNext(Type type)
	{
		// Takes the first unused entry in child order, or null when all are in use.
		var pooled = m_Pool.Find((PoolObject o) => !o.Used);

		return pooled != null ? pooled.Use() : null;
	}

	/// <summary>
	/// Return the specified objec.
	/// </summary>
	/// <param name='go'>
	/// Go.
	/// </param>
	/// <param name='type'>
	/// Type.
	/// </param>
	public override void Return(GameObject go, Type type)
	{
		// An object that did not come from this pool is ignored.
		var pooled = m_Pool.Find((PoolObject o) => o.MatchesObject(go));

		if (pooled != null)
		{
			pooled.Return();
		}
	}

	/// <summary>
	/// Removes at index.
	/// </summary>
	/// <param name="index">Index.</param>
	public override void RemoveAtIndex(int index)
	{
		// Removes only the entry; the child object stays under the transform.
		m_Pool.RemoveAll((PoolObject o) => o.Index == index);
	}
}

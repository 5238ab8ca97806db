/*
 * Name-keyed lookup of components where a missing name yields null rather than an exception.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class ComponentCollection<T> where T : Component
	{
		Dictionary<string, T> m_Collection;
		
		public List<string> Keys { get { return m_Collection.Keys.ToList(); } }
		public T this[string name]
		{
			get { return m_Collection.ContainsKey (name) ? m_Collection [name] : null; }
		}
		
		public TDerived Get<TDerived>(string name = null) where TDerived : class, T
		{
			// Without a name the key defaults to the derived type's short name, and a component of
			// the wrong type also yields null through the as-cast.
			name = name ?? typeof(TDerived).Name;
			return this[name] as TDerived;
		}
	}
}

/*
 * Name-keyed component lookup that returns null for unknown names instead of throwing; Get casts
 * the result to a derived type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ComponentCollection<T> where T : Component
{
  public List<string> Keys { get { return m_Collection.Keys.ToList(); } }
  private Dictionary<string, T> m_Collection;

  public T this[string name]
  {
    get
    {
      if (m_Collection.ContainsKey(name))
        return m_Collection[name];
      else
        return null;
    }
  }

  public TDerived Get<TDerived>(string name = null) where TDerived : class, T
  {
    // With no name, the type name is the key, so Get<SplinePath>() looks up "SplinePath".
    name = name ?? typeof(TDerived).Name;
    return this[name] as TDerived;
  }
}

/*
 * Serializable dictionary for Unity. Lookups use a runtime Dictionary that Unity does not
 * serialize, so its contents are mirrored into two parallel key and value lists that Unity does
 * store. OnBeforeSerialize rebuilds the lists from the dictionary, and OnAfterDeserialize rebuilds
 * the dictionary from the lists. The setter, Add, Remove and Clear each update both sides so that
 * a key and its value stay at the same list index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Map<TKey, TValue> : ISerializationCallbackReceiver
{
    [SerializeField]
    private List<TKey> m_Keys;
    [SerializeField]
    private List<TValue> m_Values;

    /// <summary>
    /// This dictionary is the source for lookups and Count. After a load that skipped keys, Count
    /// can be smaller than the list lengths.
    /// </summary>
    private Dictionary<TKey, TValue> m_Dict;

    public Map()
    {
        m_Dict = new Dictionary<TKey, TValue>();
        m_Values = new List<TValue>();
        m_Keys = new List<TKey>();
    }
    public Map(Dictionary<TKey, TValue> dict)
    {
        m_Dict = new Dictionary<TKey, TValue>(dict);
        // Dictionary Keys and Values enumerate in matching order, so each index pairs a key with
        // its value.
        m_Values = dict.Values.ToList();
        m_Keys = dict.Keys.ToList();
    }
    public Map(Map<TKey, TValue> map)
    {
        m_Dict = new Dictionary<TKey, TValue>(map.m_Dict);
        m_Values = new List<TValue>(map.m_Values);
        m_Keys = new List<TKey>(map.m_Keys);
    }

    public List<TValue> Values
    {
        get
        {
            return m_Values.Clone();
        }
    }
    public List<TKey> Keys
    {
        get
        {
            return m_Keys.Clone();
        }
    }
    public int Count
    {
        get
        {
            return m_Dict.Count;
        }
    }
    public TValue this[TKey key]
    {
        get
        {
            // A missing key logs an error and returns the default value: null for reference types,
            // 0 for int.
            if (m_Dict.ContainsKey(key))
                return m_Dict[key];

            Debug.LogError("Could not find: " + key);
            return default(TValue);
        }
        set
        {
            m_Dict[key] = value;

            // A linear search finds the key's list slot so its value can be replaced at the same
            // index.
            var index = m_Keys.IndexOf(key);
            if (index < 0)
            {
                m_Keys.Add(key);
                m_Values.Add(value);
            }
            else
                m_Values[index] = value;
        }
    }
    public bool ContainsKey(TKey key)
    {
        return m_Dict.ContainsKey(key);
    }
    public void Add(TKey key, TValue value)
    {
        // Dictionary.Add throws on a duplicate key before the lists are touched, so the lists
        // cannot get out of step.
        m_Dict.Add(key, value);
        m_Values.Add(value);
        m_Keys.Add(key);
    }
    public void Clear()
    {
        m_Dict.Clear();
        m_Values.Clear();
        m_Keys.Clear();
    }
    public bool Remove(TKey key)
    {
        var success = m_Dict.Remove(key);

        var index = m_Keys.IndexOf(key);
        if (index >= 0)
        {
            m_Values.RemoveAt(index);
            m_Keys.RemoveAt(index);
        }

        return success;
    }

    public void OnBeforeSerialize()
    {
        // The lists are rebuilt in dictionary enumeration order, not in the order the keys were
        // added.
        m_Values.Clear();
        m_Keys.Clear();

        foreach (var kvp in m_Dict)
        {
            m_Values.Add(kvp.Value);
            m_Keys.Add(kvp.Key);
        }
    }
    public void OnAfterDeserialize()
    {
        m_Dict.Clear();

        var max = m_Keys.Count.Max(m_Values.Count);

        // The bounds checks below let the two lists differ in length. If the loop runs past the
        // end of the value list, that key is stored with a default value.
        for (int i = 0; i < max; i++)
        {
            TKey key = default(TKey);
            TValue value = default(TValue);

            if (i < m_Keys.Count)
                key = m_Keys[i];
            if (i < m_Values.Count)
                value = m_Values[i];

            // For value-type keys the null test is always false. When a key repeats, the first
            // pair is kept and later ones are dropped with a warning.
            if (key == null)
                Debug.LogWarning("Key cannot be null");
            else if (m_Dict.ContainsKey(key))
                Debug.LogWarning("Cannot duplicate keys");
            else
                m_Dict.Add(key, value);
        }
    }
}

/*
 * Map is a dictionary Unity can serialize. It keeps parallel key and value lists for the
 * serializer alongside a runtime Dictionary used for lookups. The ISerializationCallbackReceiver
 * hooks rebuild the lists from the dictionary before saving and rebuild the dictionary from the
 * lists after loading. Each mutator updates all three collections so they stay in step.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class Map<TKey, TValue> : ISerializationCallbackReceiver
	{
		[SerializeField]
		private List<TKey> m_Keys;

		[SerializeField]
		private List<TValue> m_Values;

		private Dictionary<TKey, TValue> m_Dict;

		public Map()
		{
			m_Dict = new Dictionary<TKey, TValue> ();
			m_Values = new List<TValue> ();
			m_Keys = new List<TKey> ();
		}

		public Map(Dictionary<TKey, TValue> dict)
		{
			m_Dict = new Dictionary<TKey, TValue> (dict);
			m_Values = dict.Values.ToList ();
			m_Keys = dict.Keys.ToList ();
		}

		public Map(Map<TKey, TValue> map) 
		{
			m_Dict = new Dictionary<TKey, TValue> (map.m_Dict);
			m_Values = new List<TValue> (map.m_Values);
			m_Keys = new List<TKey> (map.m_Keys);
		}

	    public List<TValue> Values { get { return m_Values.Clone(); } }
	    public List<TKey> Keys { get { return m_Keys.Clone(); } }

		public int Count
		{
			get { return m_Dict.Count;}
		}

		public TValue this[TKey key]
		{
			get 
			{ 
				// A missing key logs an error and returns default(TValue) instead of throwing.
				if (m_Dict.ContainsKey (key)) 
				{
					return m_Dict [key];
				}

				Debug.LogError ("Could not find: " + key);

				return default(TValue);
			}
			set 
			{ 
				m_Dict [key] = value; 

				// When a key is overwritten, its position in the lists is kept. A new key is
				// appended to the end of both lists.
				var index = m_Keys.IndexOf (key);

				if (index < 0)
				{
					m_Keys.Add (key);
					m_Values.Add (value);
					return;
				}

				m_Values [index] = value;
			}
		}

		public bool ContainsKey(TKey key)
		{
			return m_Dict.ContainsKey (key);
		}

		public void Add(TKey key, TValue value)
		{
			// A duplicate key makes Dictionary.Add throw ArgumentException before either list is
			// touched.
			m_Dict.Add (key, value);
			m_Values.Add (value);
			m_Keys.Add (key);
		}

		public void Clear()
		{
			m_Dict.Clear ();
			m_Values.Clear ();
			m_Keys.Clear ();
		}

		public bool Remove(TKey key)
		{
			bool result = m_Dict.Remove (key);

			int index = m_Keys.IndexOf (key);

			if (index >= 0)
			{
				m_Values.RemoveAt (index);
				m_Keys.RemoveAt (index);
			}

			return result;
		}

		public void OnBeforeSerialize ()
		{
            m_Values.Clear();
            m_Keys.Clear();

            // The lists are rewritten in dictionary enumeration order.
            foreach (KeyValuePair<TKey, TValue> kVP in m_Dict)
            {
				m_Values.Add (kVP.Value);
				m_Keys.Add (kVP.Key);
			}
		}

		public void OnAfterDeserialize ()
		{	
			m_Dict.Clear ();

			// Lists of unequal length are padded with defaults. For example, keys [a, b] with
			// values [1] give a mapped to 1 and b mapped to default(TValue).
			int count = Mathf.Max (m_Keys.Count, m_Values.Count);

			for (int i = 0; i < count; i++)
			{
                TKey key;
                key = default(TKey);

                TValue value;
                value = default(TValue);

				if (i < m_Keys.Count) {
					key = m_Keys [i];
				} 

				if (i < m_Values.Count) {
					value = m_Values [i];
				}

				// Null keys and repeated keys are skipped with a warning, and the first occurrence
				// of a key wins. For value-type keys the null test is always false.
				if (key == null) {
					Debug.LogWarning ("Key cannot be null");
				} else if (m_Dict.ContainsKey (key)) {
					Debug.LogWarning ("Cannot duplicate keys");
				} else {
					m_Dict.Add (key, value);
				}
			}
		}
	}

}

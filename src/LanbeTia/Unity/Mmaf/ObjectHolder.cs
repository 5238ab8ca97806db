/*
 * ScriptableObject asset that lists objects and serves them by name. OnEnable indexes the
 * serialized list into a name map. The static Get loads a holder from Resources/Objects/<type> and
 * asks it for the named entry, which is passed through Utilities.Clone<T>.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class ObjectHolder : ScriptableObject
    {
        [SerializeField]
        private List<GameObject> m_Objects;

        private Dictionary<string, GameObject> m_ObjectMap;

        private void OnEnable()
        {
            m_ObjectMap = new Dictionary<string, GameObject>();

            // Object names must be unique in the list, because Dictionary.Add throws on a repeated
            // key; null slots are skipped with a warning.
            for (int i = 0; i < m_Objects.Count; ++i)
            {
                if (m_Objects[i] != null)
                {
                    m_ObjectMap.Add(m_Objects[i].name, m_Objects[i]);
                }
                else
                {
                    Debug.LogWarning("Missing object in slot: " + i + " in " + name + " ObjectHolder");
                }
            }
        }

        private T Get<T>(string name) where T : Component
        {
            if (m_ObjectMap.ContainsKey(name))
            {
                return Utilities.Clone<T>(m_ObjectMap[name]);
            }
            // An unknown name gives null rather than throwing.
            return null;
        }

        public static T Get<T>(string type, string name) where T : Component
        {
            return LoadObject<T>(type, name);
        }

        private static T LoadObject<T>(string holderName, string objectName) where T : Component
        {
            return Resources.Load<ObjectHolder>("Objects/" + holderName).Get<T>(objectName);
        }
    }
}

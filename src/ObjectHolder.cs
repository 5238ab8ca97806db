/*
 * Maps prefab names to GameObjects stored in a ScriptableObject asset kept under
 * Resources/Objects. OnEnable builds the name-to-object dictionary from the serialized list. The
 * static Get loads the named holder from Resources and returns a Clone of the object registered
 * under the requested name, typed as the requested component.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class ObjectHolder : ScriptableObject {

    [SerializeField]
    private List<GameObject> m_Objects;

    private Dictionary<string, GameObject> m_ObjectMap;

    void OnEnable () {

        // Built fresh on each enable. Empty slots are logged and skipped, while two objects with
        // the same name make Dictionary.Add throw.
        m_ObjectMap = new Dictionary<string, GameObject>();

        for (int i = 0; i < m_Objects.Count; i++) {

            if (m_Objects[i] != null) {
                m_ObjectMap.Add(m_Objects[i].name, m_Objects[i]);
            } else {

                Debug.LogWarning("Missing object in slot: " + i + " in " + name + " ObjectHolder");
            }

        }
    }

    /// <summary>
    /// An unknown name returns null. A known name returns the result of Clone on the stored object,
    /// not the stored object itself.
    /// </summary>
    T Get<T> (string name) where T: Component {

        if (m_ObjectMap.ContainsKey(name)) {
            return m_ObjectMap[name].Clone<T>();
        }

        return null;
    }

    public static T Get <T>(string type, string name) where T: Component {

        return LoadObject<T>(type, name);
    }

    /// <summary>
    /// The holder name becomes the path "Objects/" plus that name, loaded through Resources on
    /// every call.
    /// </summary>
    static T LoadObject <T>(string holderName, string objectName) where T: Component {

        return Resources.Load<ObjectHolder>("Objects/" + holderName).Get<T>(objectName);
    }
}

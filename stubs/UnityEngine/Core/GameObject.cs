// Engine stand-in (written from the game's calls): UnityEngine.GameObject. It holds its components
// (the Transform first), its active flag, tag and layer. A placeholder object (see Placeholder)
// answers a missing component by adding it.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_Placeholder;
        internal int m_Scene;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, false) { }

        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, bool placeholder)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Placeholder = placeholder;
            m_Transform = placeholder ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset) EngineLoop.Register(this);
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is accepted here, while Unity logs an error for a layer outside 0 to 31 and does
        /// not set it.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any non-empty tag is stored here, while Unity throws when the tag is not defined in
            // the project's tag list.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        #region Active

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool parentActive = m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy;
            m_ActiveSelf = value;
            if (!parentActive) return;
            if (value) EngineLoop.Activate(this);
            else EngineLoop.Deactivate(this);
        }

        #endregion

        #region Components

        public Component AddComponent(Type componentType) => EngineLoop.AddComponent(this, componentType);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
            }
            // On a placeholder object a missing component is added and returned here, while
            // Unity's GetComponent never adds a component and returns null.
            return m_Placeholder ? Placeholder.AddMissing(this, type) : null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
            {
                if (!IsNull(c) && c is T t) results.Add(t);
            }
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component found = FindInChildren(m_Transform, type, includeInactive);
            if (found == null && m_Placeholder && (includeInactive || activeInHierarchy)) found = Placeholder.AddMissingChild(this, type);
            return found;
        }

        static Component FindInChildren(Transform t, Type type, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return null;
            foreach (Component c in t.gameObject.m_Components)
            {
                if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
            }
            foreach (Transform child in t.m_Children.ToArray())
            {
                Component found = FindInChildren(child, type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            var list = new List<Component>();
            CollectInChildren(m_Transform, typeof(T), includeInactive, list);
            results.Clear();
            foreach (Component c in list) results.Add((T)(object)c);
        }

        static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.m_Components)
            {
                if (!IsNull(c) && type.IsInstanceOfType(c)) list.Add(c);
            }
            foreach (Transform child in t.m_Children.ToArray()) CollectInChildren(child, type, includeInactive, list);
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject.m_Components)
                {
                    if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
                }
            }
            return null;
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        #endregion

        #region Find

        /// <summary>The first active object of that name, or at that path ("a/b", "/root/b").</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string path = null;
            bool rootOnly = name.StartsWith("/");
            if (rootOnly) name = name.Substring(1);
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                path = name.Substring(slash + 1);
                name = name.Substring(0, slash);
            }
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (go.name != name || !go.activeInHierarchy) continue;
                if (rootOnly && go.m_Transform.m_Parent != null) continue;
                if (path == null) return go;
                Transform t = go.m_Transform.FindReal(path);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                // A tag that is not defined gives an empty array here, while Unity throws for it.
                if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            }
            return list.ToArray();
        }

        #endregion
    }
}

// Engine stand-in: scenes and prefabs have no files here, so loading one gives a blank placeholder.
// A placeholder root is named after the scene or prefab and carries the game's MonoBehaviour of
// that class name, if there is one (for a scene: what the host's SceneContent says, a UI screen
// under a canvas root), and, for a scene, the objects listed in Resources/Scenes/<scene>.json. On
// a placeholder object and the objects made under it, a child looked up by name or path
// (Transform.Find) and a component looked up (GetComponent, GetComponentInChildren) are made blank
// when missing; a component added to it gets a blank child for each empty Component or GameObject
// field that the engine would have filled from the scene (named after the field), a blank
// placeholder for each empty art field (Sprite, Material...; data assets are left to their
// files), and empty strings, arrays and lists, as the scene's serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholder
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 8;

        static readonly Dictionary<string, Type> s_GameTypes = new Dictionary<string, Type>();
        static readonly List<Type> s_Filling = new List<Type>();

        /// <summary>
        /// Set by the host, which knows the game's rules: the game component that a scene of that
        /// name carries (null for none) and whether it is a UI screen, which the engine keeps under
        /// its scene's own canvas. Unset, a scene carries the game's MonoBehaviour of its name.
        /// </summary>
        public static Func<string, (Type Component, bool Ui)> SceneContent;

        /// <summary>
        /// A blank placeholder root named name, carrying the game's MonoBehaviour of that class name
        /// if one exists (for a scene, what SceneContent says). In the active scene (Awake and
        /// OnEnable run at once, Start on the next frame), or, with asset, a prefab asset that gets
        /// no messages until it is instantiated. A scene's objects that the code counts are read
        /// from Resources/Scenes/name.json: { "path/under/root": [ "ComponentClass", ... ] }.
        /// </summary>
        public static GameObject Create(string name, bool asset = false)
        {
            (Type type, bool ui) = !asset && SceneContent != null ? SceneContent(name) : (FindGameType(name), false);
            var go = new GameObject(name, asset, true);
            if (ui)
            {
                var canvas = new GameObject("Canvas", asset, true);
                canvas.AddComponent<Canvas>();
                go.m_Transform.SetParent(canvas.m_Transform, false);
            }
            string scene = System.IO.Path.Combine(Resources.Root, "Scenes", name + ".json");
            if (!asset && System.IO.File.Exists(scene))
            {
                using (var doc = System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(scene)))
                {
                    foreach (System.Text.Json.JsonProperty entry in doc.RootElement.EnumerateObject())
                    {
                        GameObject child = MakePath(go.m_Transform, entry.Name).m_GameObject;
                        foreach (System.Text.Json.JsonElement c in entry.Value.EnumerateArray())
                        {
                            child.AddComponent(typeof(GameObject).Assembly.GetType("UnityEngine." + c.GetString()) ?? FindGameType(c.GetString()));
                        }
                    }
                }
            }
            if (type != null) go.AddComponent(type);
            return go;
        }

        /// <summary>Whether the object is a placeholder (or was made under one, or copied from one).</summary>
        public static bool Is(GameObject go) => go != null && go.m_Placeholder;

        /// <summary>The game's MonoBehaviour class of that name (namespace LanbeTia.Unity.Mmaf, or global), or null.</summary>
        public static Type FindGameType(string className)
        {
            lock (s_GameTypes)
            {
                if (s_GameTypes.TryGetValue(className, out Type found)) return found;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t == null || t.Name != className || t.IsAbstract || t.IsGenericType) continue;
                        if (!typeof(MonoBehaviour).IsAssignableFrom(t)) continue;
                        if (t.Namespace == "LanbeTia.Unity.Mmaf" || (t.Namespace == null && found == null)) found = t;
                    }
                }
                s_GameTypes[className] = found;
                return found;
            }
        }

        internal static Component AddMissing(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            return go.AddComponent(type);
        }

        /// <summary>Finds or makes blank each part of the path under t.</summary>
        internal static Transform MakePath(Transform t, string path)
        {
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.FindReal(part) ?? MakeChild(t, part);
            }
            return t;
        }

        static Transform MakeChild(Transform parent, string name)
        {
            var go = new GameObject(name, parent.m_GameObject.m_IsAsset, true);
            go.m_Transform.SetParent(parent, false);
            go.m_Transform.m_LocalPosition = Vector3.zero;
            return go.m_Transform;
        }

        /// <summary>Fills the component's empty scene references as the scene's serializer would have.</summary>
        internal static void Fill(Component c)
        {
            Type type = c.GetType();
            if (IsEngineType(type) || s_Filling.Contains(type) || s_Filling.Count >= MaxDepth) return;
            s_Filling.Add(type);
            try
            {
                FillFields(c, c.transform, type, 0);
            }
            finally
            {
                s_Filling.RemoveAt(s_Filling.Count - 1);
            }
        }

        static void FillFields(object target, Transform host, Type type, int depth)
        {
            for (Type t = type; t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!Cloner.IsSerialized(f)) continue;
                    object value = f.GetValue(target);
                    object filled = FillValue(f.FieldType, value, f.Name, host, depth);
                    if (!ReferenceEquals(filled, value)) f.SetValue(target, filled);
                }
            }
        }

        static object FillValue(Type ft, object value, string name, Transform host, int depth)
        {
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (!Object.IsNull((Object)value)) return value;
                if (ft == typeof(GameObject)) return MakePath(host, name).gameObject;
                if (typeof(ScriptableObject).IsAssignableFrom(ft) || ft.IsAbstract) return value;
                if (!typeof(Component).IsAssignableFrom(ft)) return Resources.Placeholder(name, ft);
                Transform child = MakePath(host, name);
                return typeof(Transform).IsAssignableFrom(ft) ? child : child.gameObject.GetComponent(ft);
            }
            if (value != null) return value;
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft.IsClass && ft.IsSerializable && depth < 7 && ft.GetConstructor(Type.EmptyTypes) != null)
            {
                object nested = Activator.CreateInstance(ft);
                FillFields(nested, host, ft, depth + 1);
                return nested;
            }
            return value;
        }

        static bool IsEngineType(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
    }
}

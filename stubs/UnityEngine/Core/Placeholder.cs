// Engine stand-in: scenes and prefabs have no files here, so loading one gives a blank placeholder.
// A placeholder root is named after the scene or prefab and carries the game's MonoBehaviour of
// that class name, if there is one (for a scene: what the host's SceneContent says, a UI screen
// under a canvas root), and, for a scene, the objects listed in Resources/Scenes/<scene>.json. On
// a placeholder object and the objects made under it, a child looked up by name or path
// (Transform.Find) and a component looked up (GetComponent; GetComponentInChildren, on a child
// named after its class, with the objects of its own prefab file, Prefabs/<class>.json, if there is
// one) are made blank when missing; a component added to it gets a blank child
// for each empty Component or GameObject field that the engine would have filled from the scene
// (named after the field), a blank placeholder for each empty art field (Sprite, Material...; data
// assets are left to their files), and empty strings, arrays and lists, as the scene's serializer
// would. An Animator that it carries for a component that requires one has the scene's controller,
// the blank UI controller of Resources/Controllers/Ui.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholder
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 8;

        static readonly Dictionary<string, Type> s_GameTypes = new Dictionary<string, Type>();
        static readonly List<Type> s_Filling = new List<Type>();
        static List<MonoBehaviour> s_Deferred;
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, List<Type>> s_Absent = new System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, List<Type>>();
        static (Type Type, System.Text.Json.JsonElement Fields) s_SceneFields;

        /// <summary>
        /// Set by the host, which knows the game's rules: the game component that a scene of that
        /// name carries (null for none) and whether it is a UI screen, which the engine keeps under
        /// its scene's own canvas. Unset, a scene carries the game's MonoBehaviour of its name.
        /// </summary>
        public static Func<string, (Type Component, bool Ui)> SceneContent;

        /// <summary>
        /// Set by the host, which knows the game's classes: the concrete class that a scene carries
        /// where the code looks up an abstract one or a field holds one (null for none).
        /// </summary>
        public static Func<Type, Type> Concrete;

        /// <summary>
        /// A blank placeholder root named name, carrying the game's MonoBehaviour of that class name
        /// if one exists (for a scene, what SceneContent says). In the active scene (Awake and
        /// OnEnable run at once, Start on the next frame), or, with asset, a prefab asset that gets
        /// no messages until it is instantiated. A scene's objects that the code counts are read
        /// from Resources/Scenes/name.json: { "path/under/root": [ "ComponentClass", ... ] }; an entry
        /// { "ComponentClass": { "m_Field": value } } also sets the fields the scene sets (a field that
        /// points at an object of the scene holds its path from the root: "/path/under/root"), and an entry
        /// "-ComponentClass" says that the object (with what is under it) carries none of that
        /// class. A scene without a file of its own reads the file of the game class it carries
        /// (Scenes/ArenaController.json). A prefab's (or model's) objects that the code looks up by
        /// name are read from Resources/Prefabs/name.json.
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
            string scene = System.IO.Path.Combine(Resources.Root, asset ? "Prefabs" : "Scenes", name + ".json");
            // Scenes that carry the same game class (the arenas) share that class's file.
            if (!asset && type != null && !System.IO.File.Exists(scene)) scene = System.IO.Path.Combine(Resources.Root, "Scenes", type.Name + ".json");
            ReadObjects(go, scene);
            // (unless the file has set it on the root: { "": [ { "ComponentClass": { ... } } ] })
            if (type != null && !go.m_Components.Exists(type.IsInstanceOfType)) go.AddComponent(type);
            return go;
        }

        /// <summary>Makes the objects that a scene's (or prefab's) file lists under its root go, with their components.</summary>
        static void ReadObjects(GameObject go, string file)
        {
            if (System.IO.File.Exists(file))
            {
                using (var doc = System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(file)))
                {
                    // The objects in the file's order first, which is their order among their siblings.
                    foreach (System.Text.Json.JsonProperty entry in doc.RootElement.EnumerateObject())
                    {
                        MakePath(go.m_Transform, entry.Name);
                    }
                    // Deepest first, so that a component's Awake finds the components listed below it;
                    // as in a loaded scene, all of them are there before the first Awake.
                    List<MonoBehaviour> outerDeferred = s_Deferred, deferred = s_Deferred = new List<MonoBehaviour>();
                    Transform outer = DataReader.Root;
                    DataReader.Root = go.m_Transform;
                    foreach (System.Text.Json.JsonProperty entry in doc.RootElement.EnumerateObject().OrderByDescending(e => e.Name.Split('/').Length))
                    {
                        GameObject child = MakePath(go.m_Transform, entry.Name).m_GameObject;
                        foreach (System.Text.Json.JsonElement c in entry.Value.EnumerateArray())
                        {
                            if (c.ValueKind == System.Text.Json.JsonValueKind.Object)
                            {
                                // { "ComponentClass": { "m_Field": value, ... } }: the values the scene sets.
                                foreach (System.Text.Json.JsonProperty set in c.EnumerateObject())
                                {
                                    s_SceneFields = (typeof(GameObject).Assembly.GetType("UnityEngine." + set.Name) ?? FindGameType(set.Name), set.Value);
                                    child.AddComponent(s_SceneFields.Type);
                                    s_SceneFields = default;
                                }
                                continue;
                            }
                            if (c.GetString().StartsWith("-", StringComparison.Ordinal))
                            {
                                // "-ComponentClass": the object carries none, so a lookup finds none.
                                s_Absent.GetOrCreateValue(child).Add(FindGameType(c.GetString().Substring(1)));
                                continue;
                            }
                            child.AddComponent(typeof(GameObject).Assembly.GetType("UnityEngine." + c.GetString()) ?? FindGameType(c.GetString()));
                        }
                    }
                    s_Deferred = outerDeferred;
                    DataReader.Root = outer;
                    foreach (MonoBehaviour mb in deferred)
                    {
                        if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) EngineLoop.ActivateBehaviour(mb);
                    }
                }
            }
        }

        /// <summary>Whether the behaviour, added while a scene's listed components are made, waits for them all before its Awake.</summary>
        internal static bool Defer(MonoBehaviour mb)
        {
            if (s_Deferred == null) return false;
            s_Deferred.Add(mb);
            return true;
        }

        /// <summary>
        /// A component added to the object because another requires it. On a scene's object, an
        /// Animator is there for the component that plays it (AnimationPlayer), and the scene gave
        /// it a controller: art without a file, so the blank one that has the triggers the game's
        /// UI plays, each leading to a state of its name with a blank clip.
        /// </summary>
        internal static void Required(GameObject go, Component c)
        {
            if (go.m_Placeholder && c is Animator animator) animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Controllers/Ui");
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
            if (s_Absent.TryGetValue(go, out List<Type> absent) && absent.Contains(type)) return null;
            if (type.IsAbstract && Concrete != null) type = Concrete(type) ?? type;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            Component c = go.AddComponent(type);
            // Made for an object that is inactive now, it stands for one that its scene carried,
            // awake, since the scene loaded.
            if (c is MonoBehaviour mb && !go.m_IsAsset && !mb.m_Awoken) EngineLoop.ActivateBehaviour(mb);
            return c;
        }

        /// <summary>
        /// A component looked up in the children is on a child of its own in a scene: made blank on
        /// a blank child named after its class, so that hiding it hides no more than it.
        /// </summary>
        internal static Component AddMissingChild(GameObject go, Type type)
        {
            if (s_Absent.TryGetValue(go, out List<Type> absent) && absent.Contains(type)) return null;
            if (type.IsAbstract && Concrete != null) type = Concrete(type) ?? type;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            if (typeof(Transform).IsAssignableFrom(type)) return AddMissing(go, type);
            // A game class's own prefab placed in the scene brings its objects: Prefabs/<class>.json.
            GameObject child = MakeChild(go.m_Transform, type.Name).m_GameObject;
            ReadObjects(child, System.IO.Path.Combine(Resources.Root, "Prefabs", type.Name + ".json"));
            return child.m_Components.Find(type.IsInstanceOfType) ?? child.AddComponent(type);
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
            if (IsEngineType(type) && s_SceneFields.Type == type) DataReader.Fill(c, s_SceneFields.Fields);
            if (IsEngineType(type) || s_Filling.Contains(type) || s_Filling.Count >= MaxDepth) return;
            s_Filling.Add(type);
            try
            {
                FillFields(c, c.transform, type, 0);
                if (s_SceneFields.Type == type) DataReader.Fill(c, s_SceneFields.Fields);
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
                    // A field the scene sets (even to none) is left to the scene.
                    if (depth == 0 && s_SceneFields.Type == target.GetType() && s_SceneFields.Fields.TryGetProperty(f.Name, out _)) continue;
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
                if (ft.IsAbstract && Concrete != null) ft = Concrete(ft) ?? ft;
                if (typeof(ScriptableObject).IsAssignableFrom(ft)) return value;
                // An abstract type: the scene's own object of that name, if the scene lists one.
                if (ft.IsAbstract) return host.FindReal(name)?.gameObject.GetComponent(ft) ?? value;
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

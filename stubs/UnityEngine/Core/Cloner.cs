// Engine stand-in support: Object.Instantiate as a deep copy. A GameObject is copied with its
// children and components; the fields the engine would serialize are copied (for the engine's own
// components: every field that is not [NonSerialized]); references to objects inside the copied
// tree point at the copies, other references are kept. Plain [Serializable] values, arrays and
// lists are copied, not shared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Create(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) ScriptableObject.Created(so);
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            }
            clone.name = source.name + "(Clone)";

            Transform t = clone.m_Transform;
            if (parent != null)
            {
                if (worldSpace && position == null)
                {
                    t.m_LocalPosition = source.m_Transform.position;
                    t.m_LocalRotation = source.m_Transform.rotation;
                    t.SetParent(parent, true);
                }
                else
                {
                    t.SetParent(parent, false);
                }
            }
            else if (source.m_Transform.m_Parent != null)
            {
                t.m_LocalPosition = source.m_Transform.position;
                t.m_LocalRotation = source.m_Transform.rotation;
            }
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;

            if (clone.activeInHierarchy) EngineLoop.Activate(clone);
            return map[original];
        }

        /// <summary>Copies the objects and components (fields not yet) into the current scene.</summary>
        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false, source.m_Placeholder);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            if (source.m_Transform is RectTransform && !(go.m_Transform is RectTransform)) EngineLoop.SwapToRect(go);
            go.m_Transform.CopyFrom(source.m_Transform);
            map[source.m_Transform] = go.m_Transform;
            foreach (Component c in source.m_Components)
            {
                if (Object.IsNull(c) || c is Transform) continue;
                var copy = (Component)Create(c.GetType());
                copy.m_GameObject = go;
                if (copy is Behaviour b) b.m_Enabled = ((Behaviour)c).m_Enabled;
                go.m_Components.Add(copy);
                EngineLoop.Register(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return go;
        }

        static object Create(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        static bool IsEngineType(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);

        /// <summary>Whether the engine would copy this field of this declaring type.</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (IsEngineType(f.DeclaringType)) return true;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializable(f.FieldType);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
            return t.IsSerializable || IsEngineType(t);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            (source as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            for (Type t = source.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject)) break;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!IsSerialized(f)) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    // A null field of a plain [Serializable] class stays null in the copy, where
                    // Unity's serializer would give the copy a new default instance.
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Delegate _:
                    return null;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType) return value;
            if (depth > 10) return null;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                var copy = (IEnumerable)Create(t);
                if (value is IDictionary dict)
                {
                    var target = (IDictionary)copy;
                    foreach (DictionaryEntry e in dict) target[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                }
                else
                {
                    var target = (IList)copy;
                    foreach (object item in (IList)value) target.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (!t.IsSerializable && !IsEngineType(t)) return value;
            object result = Create(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }
}

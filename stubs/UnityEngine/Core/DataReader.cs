// Engine stand-in support: fills an object's serialized fields (public and [SerializeField];
// nested [Serializable] classes, arrays, lists, enums, numbers, strings, bools) from a JSON object
// by field name, as the engine's serializer fills an asset from its file. A field typed as an
// engine Object that holds a string is loaded with Resources.Load from that path; in a scene's (or
// prefab's) file, a string "/path" is its own object at that path under its root. Fields the file
// leaves out get what the serializer gives: empty strings, arrays and lists, and new nested values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    internal static class DataReader
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The root of the scene (or prefab) whose file is being read, else null.</summary>
        internal static Transform Root;

        public static void Fill(object target, JsonElement json) => Fill(target, json, 0);

        static void Fill(object target, JsonElement json, int depth)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (!TryGet(json, f, out JsonElement value)) continue;
                f.SetValue(target, Read(f.FieldType, value, f.GetValue(target), depth));
            }
            if (target is ISerializationCallbackReceiver receiver) receiver.OnAfterDeserialize();
        }

        static bool TryGet(JsonElement json, FieldInfo f, out JsonElement value)
        {
            if (json.TryGetProperty(f.Name, out value)) return true;
            foreach (FormerlySerializedAsAttribute old in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
            {
                if (json.TryGetProperty(old.oldName, out value)) return true;
            }
            return false;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject)
                 && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (Cloner.IsSerialized(f)) yield return f;
                }
            }
        }

        public static object Read(Type type, JsonElement value, object existing, int depth)
        {
            if (value.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value.ValueKind != JsonValueKind.String) return null;
                string path = value.GetString();
                if (Root == null || !path.StartsWith("/", StringComparison.Ordinal)) return Resources.Load(path, type);
                // The scene points the field at one of its own objects, as it can point two at one.
                Transform t = Placeholder.MakePath(Root, path);
                if (type == typeof(GameObject)) return t.gameObject;
                return typeof(Transform).IsAssignableFrom(type) ? t : t.gameObject.GetComponent(type);
            }
            if (type == typeof(string)) return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
            if (type == typeof(bool)) return value.ValueKind == JsonValueKind.True || (value.ValueKind == JsonValueKind.Number && value.GetDouble() != 0);
            if (type.IsEnum)
            {
                if (value.ValueKind == JsonValueKind.String) return Enum.Parse(type, value.GetString(), true);
                return Enum.ToObject(type, value.GetInt64());
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                double d = value.ValueKind == JsonValueKind.String
                    ? double.Parse(value.GetString(), CultureInfo.InvariantCulture)
                    : value.GetDouble();
                return type == typeof(char) ? (object)(char)d : Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                var items = ReadList(element, value, depth);
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in ReadList(type.GetGenericArguments()[0], value, depth)) list.Add(item);
                return list;
            }
            if (depth > 10 || value.ValueKind != JsonValueKind.Object) return existing;
            object result = existing ?? Create(type);
            if (type.IsValueType)
            {
                Fill(result, value, depth + 1);
                return result;
            }
            Fill(result, value, depth + 1);
            Defaults(result, depth + 1);
            return result;
        }

        static ArrayList ReadList(Type element, JsonElement value, int depth)
        {
            var items = new ArrayList();
            if (value.ValueKind != JsonValueKind.Array) return items;
            foreach (JsonElement item in value.EnumerateArray()) items.Add(Read(element, item, null, depth + 1));
            return items;
        }

        static object Create(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Gives empty serialized strings, arrays, lists and nested values what the serializer would.</summary>
        public static void Defaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type ft = f.FieldType;
                object value = null;
                if (ft == typeof(string)) value = "";
                else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.IsSerializable)
                {
                    value = Create(ft);
                    Defaults(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

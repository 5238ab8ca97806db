// Engine stand-in (written from the game's calls): UnityEngine.Resources and TextAsset. Assets are
// read from the folder MMAF_RESOURCES, else Resources/ beside the program. A data asset
// (ScriptableObject) is filled from path.json; a TextAsset reads path.txt, .json or .bytes; a
// prefab (GameObject) is a placeholder (see Placeholder); missing art and anything else is a blank
// placeholder of the asked type named after the path, filled from path.json where there is one
// (an animator controller's triggers and states). The same path and type give the same asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };

        /// <summary>The folder that assets are read from.</summary>
        public static string Root
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("MMAF_RESOURCES");
                return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "Resources") : env;
            }
        }

        internal static void Reset() => s_Loaded.Clear();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemType)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (s_Loaded.TryGetValue((path, systemType), out Object cached) && !Object.IsNull(cached)) return cached;
            Object asset = Create(path, systemType);
            if (asset != null) s_Loaded[(path, systemType)] = asset;
            return asset;
        }

        static Object Create(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && FindText(file) != null))
            {
                string textFile = FindText(file);
                return textFile == null ? null : new TextAsset(File.ReadAllBytes(textFile)) { name = name };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                s_Loaded[(path, type)] = so;
                if (File.Exists(file + ".json"))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".json")))
                    {
                        DataReader.Fill(so, doc.RootElement);
                    }
                }
                DataReader.Defaults(so);
                ScriptableObject.Created(so);
                return so;
            }
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                if (!s_Loaded.TryGetValue((path, typeof(GameObject)), out Object prefab) || Object.IsNull(prefab))
                {
                    prefab = Placeholder(name, typeof(GameObject));
                    s_Loaded[(path, typeof(GameObject))] = prefab;
                }
                return type == typeof(GameObject) || type == typeof(Object) ? prefab : ((GameObject)prefab).GetComponent(type);
            }
            Object blank = Placeholder(name, type);
            if (blank != null && File.Exists(file + ".json"))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".json")))
                {
                    DataReader.Fill(blank, doc.RootElement);
                }
            }
            return blank;
        }

        /// <summary>
        /// A blank asset of the type named name: a placeholder prefab for a GameObject (or a
        /// component on one), else a blank instance (a data asset gets the serializer's empty values).
        /// </summary>
        internal static Object Placeholder(string name, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return UnityEngine.Placeholder.Create(name, true);
            if (typeof(Component).IsAssignableFrom(type)) return UnityEngine.Placeholder.Create(name, true).GetComponent(type);
            if (type.IsAbstract) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            if (blank is ScriptableObject so)
            {
                DataReader.Defaults(so);
                ScriptableObject.Created(so);
            }
            return blank;
        }

        static string FindText(string file)
        {
            foreach (string ext in TextExtensions)
            {
                if (File.Exists(file + ext)) return file + ext;
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }

    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this(new byte[0]) { }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override string ToString() => text;
    }
}

// Engine stand-in (written from the game's calls): UnityEngine.PlayerPrefs, kept as JSON in
// Application.persistentDataPath/PlayerPrefs.json. Changes are written by Save(), at the end of
// each frame, and when the process ends, so a later run reads what an earlier one wrote.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static Dictionary<string, int> s_Ints;
        static Dictionary<string, float> s_Floats;
        static Dictionary<string, string> s_Strings;
        static string s_LoadedFrom;
        static bool s_Dirty;

        static PlayerPrefs()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Flush();
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        class Store
        {
            public Dictionary<string, int> ints { get; set; }
            public Dictionary<string, float> floats { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }

        /// <summary>Reads the file on first use, and again if persistentDataPath has changed.</summary>
        static void Load()
        {
            // Only this JSON file under persistentDataPath is read or written, so values that
            // Unity itself saved elsewhere (the registry on Windows, a plist on macOS) are never
            // seen here.
            string path = FilePath;
            if (s_LoadedFrom == path) return;
            s_Ints = new Dictionary<string, int>();
            s_Floats = new Dictionary<string, float>();
            s_Strings = new Dictionary<string, string>();
            s_LoadedFrom = path;
            s_Dirty = false;
            if (!File.Exists(path)) return;
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
            if (store?.ints != null) s_Ints = store.ints;
            if (store?.floats != null) s_Floats = store.floats;
            if (store?.strings != null) s_Strings = store.strings;
        }

        static void Set<T>(Dictionary<string, T> target, string key, T value)
        {
            s_Ints.Remove(key);
            s_Floats.Remove(key);
            s_Strings.Remove(key);
            target[key] = value;
            s_Dirty = true;
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock) { Load(); Set(s_Ints, key, value); }
        }

        public static void SetFloat(string key, float value)
        {
            lock (s_Lock) { Load(); Set(s_Floats, key, value); }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock) { Load(); Set(s_Strings, key, value); }
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock) { Load(); return s_Ints.TryGetValue(key, out int v) ? v : defaultValue; }
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_Lock) { Load(); return s_Floats.TryGetValue(key, out float v) ? v : defaultValue; }
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock) { Load(); return s_Strings.TryGetValue(key, out string v) ? v : defaultValue; }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                Load();
                s_Dirty |= s_Ints.Remove(key) | s_Floats.Remove(key) | s_Strings.Remove(key);
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Load();
                s_Ints.Clear();
                s_Floats.Clear();
                s_Strings.Clear();
                s_Dirty = true;
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Load();
                s_Dirty = true;
                Flush();
            }
        }

        /// <summary>Writes what changed and forgets the rest, so the next call reads the file again.</summary>
        internal static void Reload()
        {
            lock (s_Lock)
            {
                Flush();
                s_LoadedFrom = null;
            }
        }

        /// <summary>Writes the file if anything changed since it was last written.</summary>
        internal static void Flush()
        {
            lock (s_Lock)
            {
                if (!s_Dirty || s_LoadedFrom == null) return;
                Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
                var store = new Store { ints = s_Ints, floats = s_Floats, strings = s_Strings };
                File.WriteAllText(s_LoadedFrom, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
                s_Dirty = false;
            }
        }
    }
}

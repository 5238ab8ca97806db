// Engine stand-in (written from the game's calls): UnityEngine.SceneManagement. A scene has no file
// here: loading one makes a placeholder root named after it (see Placeholder) in a new scene, on the
// next frame as the engine does (loaded asynchronously, it counts as loaded a frame later), unless
// the host holds the scene (Contents). Single mode first destroys the objects of every loaded scene
// except those kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        SceneManager.Entry Entry => SceneManager.Get(m_Handle);

        public int handle => m_Handle;
        public string name => Entry?.Name;
        public int buildIndex => Entry?.BuildIndex ?? -1;
        public bool isLoaded => Entry != null && Entry.Loaded;

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (go.m_Scene == m_Handle && go.m_Transform.m_Parent == null) list.Add(go);
            }
            return list.ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal class Entry
        {
            public int Handle;
            public string Name;
            public int BuildIndex;
            public bool Loaded;
        }

        const int DontDestroyHandle = -1;

        static readonly List<Entry> s_Scenes = new List<Entry>();
        static readonly List<string> s_BuildOrder = new List<string>();
        static readonly Entry s_DontDestroy = new Entry { Handle = DontDestroyHandle, Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true };
        static int s_NextHandle;
        static int s_Active;
        static int s_Loading;

        static SceneManager() { Reset("Main"); }

        /// <summary>
        /// Set by the host, as the engine's build settings hold the game's scenes: makes the objects
        /// of the scene of that name, if the host holds it, and answers whether it did (if not, the
        /// scene is a blank placeholder).
        /// </summary>
        public static Func<string, bool> Contents;

        internal static void Reset(string firstScene)
        {
            s_Scenes.Clear();
            s_BuildOrder.Clear();
            s_NextHandle = 0;
            s_Loading = 0;
            s_Active = Add(firstScene).Handle;
        }

        static Entry Add(string name)
        {
            if (!s_BuildOrder.Contains(name)) s_BuildOrder.Add(name);
            var e = new Entry { Handle = ++s_NextHandle, Name = name, BuildIndex = s_BuildOrder.IndexOf(name), Loaded = true };
            s_Scenes.Add(e);
            return e;
        }

        internal static Entry Get(int handle)
        {
            if (handle == DontDestroyHandle) return s_DontDestroy;
            return s_Scenes.Find(e => e.Handle == handle);
        }

        /// <summary>The scene new objects go to: the one being loaded, else the active one.</summary>
        internal static int ActiveHandle => s_Loading != 0 ? s_Loading : s_Active;

        internal static void MoveToDontDestroyOnLoad(GameObject root) => EngineLoop.SetScene(root, DontDestroyHandle);

        public static Scene GetActiveScene() => new Scene(s_Active);

        public static Scene GetSceneByName(string name)
        {
            Entry e = s_Scenes.Find(s => s.Name == name);
            return new Scene(e?.Handle ?? 0);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineLoop.Post(() => Load(sceneName, mode));

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Action tick = null;
            tick = () =>
            {
                if (!op.allowSceneActivation)
                {
                    op.m_Progress = 0.9f;
                    EngineLoop.Post(tick);
                    return;
                }
                // Activated now; loaded (and the operation done) from the next frame, once this
                // frame's deferred destroys have run.
                Entry e = Load(sceneName, mode);
                e.Loaded = false;
                EngineLoop.Post(() =>
                {
                    e.Loaded = true;
                    op.Finish();
                });
            };
            EngineLoop.Post(tick);
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            Entry e = s_Scenes.Find(s => s.Name == sceneName);
            if (e == null) return false;
            Unload(e);
            return true;
        }

        static Entry Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Entry old in s_Scenes.ToArray()) Unload(old);
            }
            Entry e = Add(sceneName);
            if (mode == LoadSceneMode.Single || Get(s_Active) == null) s_Active = e.Handle;
            s_Loading = e.Handle;
            try
            {
                if (Contents == null || !Contents(sceneName)) Placeholder.Create(sceneName);
            }
            finally
            {
                s_Loading = 0;
            }
            return e;
        }

        static void Unload(Entry e)
        {
            foreach (GameObject root in new Scene(e.Handle).GetRootGameObjects()) EngineLoop.DestroyNow(root);
            e.Loaded = false;
            s_Scenes.Remove(e);
        }
    }
}

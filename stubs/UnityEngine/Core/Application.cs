// Engine stand-in (written from the game's calls): UnityEngine.Application. Files go under
// persistentDataPath: MMAF_DATA if set, else ~/.local/share/mmaf. Quit sends OnApplicationQuit and
// stops EngineLoop.Run. The old level calls go to SceneManager.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void OnLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("MMAF_DATA");
                if (!string.IsNullOrEmpty(env)) return env;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "mmaf");
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static string version => "1.0";

        public static string unityVersion => "5.6.0f3";

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>
        /// Only logs the URL; Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public static void Quit()
        {
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>()) Messages.Send(mb, "OnApplicationQuit");
            EngineLoop.QuitRequested = true;
        }

        /// <summary>
        /// Writes no file, unlike Unity; only a log line comes out.
        /// </summary>
        public static void CaptureScreenshot(string filename) => Debug.Log("CaptureScreenshot: no screen to capture for " + filename);

        [Obsolete("Use SceneManager.GetActiveScene().name")]
        public static string loadedLevelName => SceneManager.GetActiveScene().name;

        [Obsolete("Use SceneManager.LoadSceneAsync")]
        public static AsyncOperation LoadLevelAsync(string levelName) => SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Single);

        [Obsolete("Use SceneManager.LoadSceneAsync")]
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) => SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4,
    }
}

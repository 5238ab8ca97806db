using System;
using System.IO;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class ObbLoader : MonoBehaviour
    {
        private const string MountedMediaState = "mounted";
        /// <summary>
        /// Starts with an empty handler, so invoking it needs no null check even without
        /// subscribers.
        /// </summary>
        public event ObbProgressHandler ProgressHandler = (status, progress, www) => { };

        private AndroidJavaClass m_AndroidEnvironment;

        private string m_ObbRootPath;
        private string m_ObbFilePath;
        private string m_ObbPackageName;
        private int m_ObbVersion;

        /// <summary>
        /// Set only after the obb opens and the activity is launched; the next resume clears it, so
        /// that launch reports Complete once.
        /// </summary>
        private bool m_WaitingForResume = false;

        private void OnApplicationPause(bool paused)
        {
            Debug.Log("Application Paused: " + paused);

            if (!paused && m_WaitingForResume)
            {
                m_WaitingForResume = false;
                OnComplete();
            }
        }

        public bool RunningAndroid()
        {
            AndroidJavaClass buildVersion = new AndroidJavaClass("android.os.Build"); // To test if running Android
            // A zero raw class pointer means android.os.Build was not found, which is taken as not
            // running on Android.
            return buildVersion.GetRawClass() != IntPtr.Zero;
        }

        /// <summary>
        /// Must run before the path helpers, since they use the package name and version code read
        /// here, and the storage check uses m_AndroidEnvironment.
        /// </summary>
        public void BeginLoading()
        {
            m_AndroidEnvironment = new AndroidJavaClass("android.os.Environment");

            GetVersionAndPackage();
            CheckExternalStorage();
        }

        private void CheckExternalStorage()
        {
            if (!IsExternalStorageAvailable())
            {
                ProgressHandler(ObbStatus.StorageUnavailable, 0F, null);
            }
            else
            {
                ProgressHandler(ObbStatus.CheckingObb, 0F, null);

                m_ObbRootPath = GetObbRootPath();
                m_ObbFilePath = GetObbFilePath(false);

                Debug.Log("ExpPath: " + m_ObbRootPath + "\nMain: " + m_ObbFilePath);

                // Only the main file is checked; if it is present, the download is skipped
                // entirely.
                if (!File.Exists(m_ObbFilePath))
                {
                    DownloadObbFromServer();
                }
                else
                {
                    Debug.Log("Obb already available, main: " + m_ObbFilePath.Substring(m_ObbRootPath.Length) + "\n");
                    OnComplete();
                }
            }
        }

        private void DownloadObbFromServer()
        {
            string obbDownloadPath = GetObbDownloadPath();
            WWW download = new WWW(obbDownloadPath);
            this.LoopForWeb(download, OnDownloadUpdate);
        }

        private void OnDownloadUpdate(WWW www)
        {
            // Zero progress is not reported, so the downloading message appears only once the
            // download has made progress.
            if (www.progress > 0)
            {
                ProgressHandler(ObbStatus.DownloadingObb, www.progress, www);
            }

            if (www.isDone)
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("Failed to download obb at url: " + www.url + " with error: \n" + www.error);
                    ProgressHandler(ObbStatus.DownloadFailed, 0F, www);
                }
                else
                {
                    // Creates the obb folder if needed before writing the downloaded bytes, then
                    // opens the file from storage.
                    Directory.CreateDirectory(m_ObbRootPath);
                    File.WriteAllBytes(m_ObbFilePath, www.bytes);
                    LoadObbFromStorage();
                }
            }
        }

        private void LoadObbFromStorage()
        {
            string mainPath = "file:///" + m_ObbFilePath;

            WWW obbLoad = WWW.LoadFromCacheOrDownload(mainPath, 0);
            this.LoopForWeb(obbLoad, OnLoadingUpdate);
        }

        private void OnLoadingUpdate(WWW www)
        {
            ProgressHandler(ObbStatus.LoadingObb, www.progress, www);

            if (www.isDone)
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("Failed to open obb at path: " + www.url + " with error: \n" + www.error);
                    ProgressHandler(ObbStatus.LoadingFailed, 0F, www);
                }
                else
                {
                    // Completion is deferred: launching the activity pauses the app, and
                    // OnApplicationPause reports Complete on resume.
                    m_WaitingForResume = true;
                    RunDummyActivity();
                }
            }
        }

        private void OnComplete()
        {
            ProgressHandler(ObbStatus.Complete, 1F, null);			
        }

        private void GetVersionAndPackage()
        {
            using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                var currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
                m_ObbPackageName = currentActivity.Call<string>("getPackageName");

                var packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
                var info = packageManager.Call<AndroidJavaObject>("getPackageInfo", m_ObbPackageName, 0);
                
                m_ObbVersion = info.Get<int>("versionCode");
            }
        }

        private bool IsExternalStorageAvailable()
        {
            return m_AndroidEnvironment.CallStatic<string>("getExternalStorageState") == MountedMediaState;
        }

        private string GetObbRootPath()
        {
            using (var externalStorageDirectory = m_AndroidEnvironment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
            {
                var path = externalStorageDirectory.Call<string>("getPath");
                // E.g. storage path /storage/x and package my.game give
                // /storage/x/Android/obb/my.game.
                return string.Format("{0}/{1}/{2}", path, "Android/obb", m_ObbPackageName);
            }
        }

        private string GetObbFilePath(bool isPatch)
        {
            string obbType = isPatch ? "patch" : "main";
            // E.g. version code 12 gives <root>/main.12.my.game.obb; passing true would use
            // "patch" in the same pattern.
            return string.Format("{0}/{1}.{2}.{3}.obb", m_ObbRootPath, obbType, m_ObbVersion, m_ObbPackageName);
        }

        private string GetObbDownloadPath()
        {
            // The name keeps its leading slash ("/main.12.my.game.obb"), so it appends directly
            // onto the server base URL.
            string obbFileName = m_ObbFilePath.Substring(m_ObbRootPath.Length);
            string serverUrl = "https://obb.example";
            
            return serverUrl + obbFileName;
        }

        private static void RunDummyActivity()
        {
            using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaClass dummyClass = new AndroidJavaClass("com.lanbetia.dummy.DummyActivity"); // Doesn't return anything
                dummyClass.CallStatic("launch", currentActivity);
            }
        }
    }
}

/*
 * Loads a scene asynchronously but switches to it only once AllowChange and CameraDone have both
 * been called and Unity reports the load ready. A coroutine on the host waits for these, raises
 * SwitchingScene, activates the scene, unloads the previous one, then finds the new root object
 * and hands it with the caller's callback to LoadedScene. Load resets both gates, so they must be
 * called after it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LanbeTia.Unity.Mmaf {
    public class SceneLoader<T> where T : MonoBehaviour {
        public event Action<string, string> SwitchingScene = (from, to) => { };
        public event Action<T, Action> LoadedScene = (root, callback) => { };

        /// <summary>
        /// Non-null while a change is running; cleared once the new scene is loaded and the old one
        /// unloaded.
        /// </summary>
        private AsyncOperation m_Async;
        /// <summary>
        /// Runs the coroutine, because this class is not a MonoBehaviour.
        /// </summary>
        private MonoBehaviour m_Host;

        private LoadSceneMode m_LoadMode;
        private string m_CurrentScene;
        private T m_RootObject;
        private bool m_Allowed;
        private bool m_Camera;

        public SceneLoader(T root, MonoBehaviour host, LoadSceneMode loadMode) {
            m_LoadMode = loadMode;
            m_RootObject = root;
            m_Host = host;
        }

        public void AllowChange() {
            m_Allowed = true;
        }

        public void CameraDone() {
            m_Camera = true;
        }

        /// <summary>
        /// Returns false and starts nothing while an earlier change is still running.
        /// </summary>
        public bool Load(string name, Action callback = null) {
            if (m_Async == null) {
                var last = m_CurrentScene;
                var current = name;

                m_Async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name, m_LoadMode);
                m_Async.allowSceneActivation = false;
                m_Allowed = false;
                m_Camera = false;
                m_CurrentScene = name;

                var routine = ChangeScene(last, current, callback);
                m_Host.StartCoroutine(routine);

                return true;
            }

            return false;
        }

        private IEnumerator ChangeScene(string from, string to, Action callback) {
            // With activation held off, Unity stops progress at 0.9, so reaching 0.9 means loaded
            // and waiting.
            while (!m_Allowed || !m_Camera || m_Async.progress < 0.9f) {
                yield return null;
            }

            SwitchingScene(from, to);

            m_Async.allowSceneActivation = true;

            var scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(to);
            while (!scene.isLoaded) {
                yield return null;
                scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(to);
            }

            UnityEngine.SceneManagement.SceneManager.UnloadScene(from);

            m_Async = null;
            m_RootObject = SceneLoader<T>.FindNew(m_RootObject);

            LoadedScene(m_RootObject, callback);
        }

        /// <summary>
        /// Returns the first T other than the old root, or null when there is none.
        /// </summary>
        private static T FindNew(T original) {
            var array = UnityEngine.Object.FindObjectsOfType<T>();
            for (int i = 0; i < array.Length; i++) {
                if (array[i] != original) {
                    return array[i];
                }
            }

            return null;
        }
    }
}

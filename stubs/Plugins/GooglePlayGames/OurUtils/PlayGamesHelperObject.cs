// Stand-in for Google Play Games' helper object (GooglePlayGames.OurUtils.PlayGamesHelperObject):
// the object in the scene that runs an action on the game's thread, at the next frame.
using System;
using UnityEngine;

namespace GooglePlayGames.OurUtils
{
    public class PlayGamesHelperObject : MonoBehaviour
    {
        private static PlayGamesHelperObject s_Instance;

        public static void CreateObject()
        {
            if (s_Instance == null)
            {
                var go = new GameObject("PlayGamesHelperObject");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<PlayGamesHelperObject>();
            }
        }

        public static void RunOnGameThread(Action action)
        {
            EngineLoop.Post(action);
        }
    }
}

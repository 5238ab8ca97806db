using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class Screenshotter : PrefabSingleton<Screenshotter>
    {
        [SerializeField]
        private GameObject m_DefaultMan;

        private MugshotCapture m_Mugshot;
        private ScreenCapture m_Screen;

        public static event Action<string> MugshotReady = arg => { };

        private void Awake()
        {
            Canvas canvas = GetComponentInChildren<Canvas>();
            canvas.enabled = false;

            m_Mugshot = new MugshotCapture(this, canvas, m_DefaultMan);
            m_Mugshot.MugshotReady += OnMugshotReady;

            m_Screen = new ScreenCapture(this);
        }

        public void LoadScreenshots(Action<List<Screenshot>> callback)
        {
            m_Screen.LoadSavedAndAuto(callback);
        }

        public void CaptureSavedScreenshot(Action callback)
        {
            m_Screen.CaptureSaved(callback);
        }

        public void CaptureAutoScreenshot(Action callback)
        {
            m_Screen.CaptureAuto(callback);
        }

        public bool HasBeenFailure()
        {
            bool result = m_Screen.HasBeenFailure;
            m_Screen.ResetFailure();
            return result;
        }

        public void LoadMugshot(Action<Sprite> callback, FighterProfile profile = null)
        {
            m_Mugshot.Load(profile ?? GameState.Fighter, callback);
        }

        public void LoadMugshot(string id, Action<Sprite> callback)
        {
            m_Mugshot.AttemptLoad(id, callback);
        }

        public void CaptureMugshot(FighterProfile profile = null)
        {
            m_Mugshot.Capture(profile ?? GameState.Fighter);
        }

        public static void AddScreenshotFailedMessage()
        {
            CanvasSingleton<Toaster>.Instance.AddSlice(ToastFactory.ScreenshotFail(), true);
        }

        private void OnMugshotReady(string fighterId)
        {
            MugshotReady(fighterId);
        }
    }
}

/*
 * Scene singleton that fronts the mugshot and screenshot helpers and serves as their coroutine
 * host. Awake disables the child canvas and builds both helpers, so every other method depends on
 * Awake having run first. Screenshot calls go to ScreenCapture; mugshot calls go to
 * MugshotCapture, using GameState.Fighter when no profile is given. MugshotCapture's ready event
 * is re-raised as a static event.
 */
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

        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check even when nobody
        /// has subscribed.
        /// </summary>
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

        /// <summary>
        /// Reads the flag and then clears it, so a second call after a single failed capture
        /// returns false.
        /// </summary>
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

        /// <summary>
        /// Input stays off until the capture ends, on failure too; then the share dialog opens, or
        /// the failure toast is queued.
        /// </summary>
        public void OnBtnScreenshot(Interaction eventData, Action onClosed, Action onFailed)
        {
            // Not immediately toggling the autoToggle causes a bug
            var toggler = eventData.Button.GetComponent<ObjectToggler>();
            toggler.SetState(false);
            MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

            CaptureSavedScreenshot(() =>
            {
                // Input and the toggler are restored before the result is checked, so the UI is
                // usable in both branches.
                MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
                toggler.SetState(true);

                // HasBeenFailure also clears the flag, so read it only once per capture.
                if (!HasBeenFailure())
                {
                    var dialog = PrefabSingleton<Dialogger>.Instance.Multishare();
                    // The dialog closes only through its close button, which runs onClosed before
                    // Close.
                    dialog.BtnClose += () => { onClosed.AttemptInvoke(); dialog.Close(); };
                }
                else
                {
                    AddScreenshotFailedMessage();
                    onFailed.AttemptInvoke();
                }
            });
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

/*
 * Lets a platform ad plugin sit behind abstract hooks. Subclasses implement InitialiseVideos,
 * ShowVideo and HasVideoAvailable, and report back through the protected On methods. Initialise
 * keeps one callback and starts the subclass, and OnInitialiseSuccess or OnInitialiseFail sets
 * Enabled and hands that callback on once. Show keeps one pending reward callback, clears the
 * stored reward and starts the video. OnVideoRewarded stores the reward, and OnVideoClosed passes
 * it on. The audio's PauseAll is called when a video opens and again when it closes.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Rewarded video ads. The platform's implementation is chosen by VideoAdManager; a video's
    /// reward reaches the caller once the video closes, null when it gave none.
    /// </summary>
    public abstract class VideoAds
    {
        /// <summary>
        /// Named "Currency" followed by the CurrencyType that the video earns.
        /// </summary>
        public enum Placement
        {
            CurrencySoft,
            CurrencyEnergy
        }

        private VideoCallback m_RewardCallback;
        private Action m_InitCallback;

        private Reward m_Reward;

        public VideoAds()
        {
            m_RewardCallback = null;
            Enabled = false;
        }

        public bool Enabled { get; private set; }

        public void Initialise(Action callback)
        {
            // A second call while initialisation is still running is ignored, and its callback
            // never runs. Once InvokeInitCallback clears the field, Initialise can start again.
            if (m_InitCallback == null)
            {
                m_InitCallback = callback;
                InitialiseVideos();
            }
        }

        public void Show(Placement placement, VideoCallback callback)
        {
            if (!Enabled)
            {
                // While disabled, the callback gets null at once and no video is shown.
                callback.Invoke(null);
            }
            else if (m_RewardCallback == null)
            {
                m_RewardCallback = callback;
                // Cleared so that a video which closes without a reward passes null.
                m_Reward = null;

                ShowVideo(placement);
            }
        }

        public abstract bool HasVideoAvailable();

        protected abstract void InitialiseVideos();
        protected abstract void ShowVideo(Placement placement);

        protected void OnInitialiseSuccess()
        {
            Enabled = true;
            InvokeInitCallback();
        }

        protected void OnInitialiseFail(string error)
        {
            Debug.LogWarning(error);
            Enabled = false;
            InvokeInitCallback();
        }

        protected void OnAvailabilityChanged(bool available)
        {
            Debug.Log("Video availability changed: " + available + "\n");
        }

        protected void OnVideoOpened()
        {
            PrefabSingleton<Audio>.Instance.PauseAll(false);
        }

        /// <summary>
        /// Kept until the video closes, which hands it on.
        /// </summary>
        protected void OnVideoRewarded(Reward reward)
        {
            m_Reward = reward;
        }

        protected void OnVideoClosed()
        {
            PrefabSingleton<Audio>.Instance.PauseAll(true);
            if (m_RewardCallback != null)
            {
                VideoCallback callback = m_RewardCallback;
                // Cleared before the invoke, so a Show called from inside the callback is
                // accepted.
                m_RewardCallback = null;
                callback.Invoke(m_Reward);
            }
        }

        private void InvokeInitCallback()
        {
            Action callback = m_InitCallback;
            // Cleared before the invoke, so Initialise can be called again from inside the
            // callback.
            m_InitCallback = null;
            callback.AttemptInvoke();
        }
    }
}

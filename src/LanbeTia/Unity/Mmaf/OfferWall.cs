/*
 * Runs one offer wall session at a time through subclass hooks and reports the result once.
 * Initialise keeps a single pending init callback, and the init success or failure handler sets
 * Enabled. Show answers at once with null when disabled. Otherwise it stores the reward callback,
 * zeroes the credit total and calls PauseAll(false) before opening the wall, and credit events
 * accumulate while the wall is open. The session ends on close, show failure or credit failure:
 * PauseAll(true) runs, the callback gets a hard reward for the total or null, and an analytics
 * event follows.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public abstract class OfferWall
    {
        private OfferWallCallback m_RewardCallback;
        private Action m_InitCallback;

        private int m_CreditsAwarded;

        public OfferWall()
        {
            m_RewardCallback = null;
            Enabled = false;
        }

        public bool Enabled { get; private set; }

        public void Initialise(Action callback)
        {
            if (m_InitCallback == null)
            {
                m_InitCallback = callback;
                InitialiseOfferWall();
            }
        }

        /// <summary>
        /// While a session is open, further Show calls are ignored and their callbacks never fire.
        /// </summary>
        public void Show(OfferWallCallback callback)
        {
            if (!Enabled)
            {
                callback.Invoke(null);
            }
            else if (m_RewardCallback == null)
            {
                m_RewardCallback = callback;
                m_CreditsAwarded = 0;
                PrefabSingleton<Audio>.Instance.PauseAll(false);

                ShowOfferWall();
            }
        }

        protected abstract void InitialiseOfferWall();
        protected abstract void ShowOfferWall();

        protected void InvokeInitCallback()
        {
            Action callback = m_InitCallback;
            m_InitCallback = null;
            callback.AttemptInvoke();
        }

        protected void InvokeCallback(Reward reward)
        {
            // This runs even when no session is pending, for example on an end event that arrives
            // after the callback has already fired.
            PrefabSingleton<Audio>.Instance.PauseAll(true);
            if (m_RewardCallback != null)
            {
                OfferWallCallback callback = m_RewardCallback;
                m_RewardCallback = null;
                callback.Invoke(reward);

                if(reward != null)
                {
                    MMAFAnalytics analytics = Singleton<MMAFAnalytics>.Instance;
                    analytics.Offers("complete", reward.GetInt());
                    analytics.AdjustVideoComplete();
                    MMAFAnalytics.OsVidWatched();
                }
                else
                {
                    MMAFAnalytics analytics = Singleton<MMAFAnalytics>.Instance;
                    analytics.Offers("fail", 0f);
                }

            }
        }

        protected void OnInitialiseSuccess()
        {
            Enabled = true;
            InvokeInitCallback();
        }

        protected void OnInitialiseFail(string error)
        {
            Enabled = false;
            InvokeInitCallback();
        }

        protected void OnWallFailed(string error)
        {
            InvokeCallback(null);
        }

        protected void OnWallClosed()
        {
            // Example: credit events of 5 and 10 in one session produce RewardFactory.Hard(15) on
            // close; with no credits, the callback gets null.
            if (m_CreditsAwarded > 0)
            {
                InvokeCallback(RewardFactory.Hard(m_CreditsAwarded));    
            }
            else
            {
                InvokeCallback(null);                
            }
        }

        protected void OnCreditsFailed(string error)
        {
            InvokeCallback(null);
        }

        /// <summary>
        /// Credits only add to the total; nothing is granted until OnWallClosed.
        /// </summary>
        protected void OnCredited(int credits)
        {
            m_CreditsAwarded += credits;
        }
    }
}

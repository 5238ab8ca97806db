/*
 * A proving-grounds progress bar with five steps and a divider toggle per step. Initialise fills
 * the bar and dividers instantly. IncreaseTo animates the bar, and the dividers follow through
 * OnBarUpdated. Awake must run first, because it finds the bar and dividers and subscribes to the
 * bar's updates.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;

    public class ProvingGroundsBar : MonoBehaviour
    {
        #region Variables

        RectTransform m_Transform;
        List<OnOffToggle> m_Dividers;
        ProgressBar m_Bar;
        #endregion

        #region Monobehaviours

        void Awake()
        {
            m_Transform = transform.ToRect();

            m_Bar = m_Transform.FindComponent<ProgressBar>("Bar");
            m_Dividers = m_Transform.FindComponents<OnOffToggle>("Dividers");

            m_Bar.UpdatedValue += OnBarUpdated;
        }
        #endregion

        #region Public Methods

        public void Initialise(int progress)
        {
            // The five-step maximum is reapplied on each Initialise.
            m_Bar.SetMax(5);
            m_Bar.IncreaseTo(progress, 0, 0);
            RefreshDividers(progress);
        }

        public void IncreaseTo(int progress, float duration, System.Action callback)
        {
            // Dividers are not refreshed here; they follow the animation through OnBarUpdated.
            m_Bar.IncreaseTo(progress, duration, 0, callback);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Divider i is on when i is below the progress, so a progress of 2 lights dividers 0 and
        /// 1.
        /// </summary>
        void RefreshDividers(int progress)
        {
            for (var i = 0; i < m_Dividers.Count; ++i)
            {
                m_Dividers[i].SetState(i < progress);
            }
        }

        /// <summary>
        /// A divider lights once the bar passes halfway through its step: 2.6 rounds up to 3 and
        /// lights dividers 0 to 2, while 2.4 changes nothing.
        /// </summary>
        void OnBarUpdated(float value)
        {
            if (value % 1 >= .5)
            {
                RefreshDividers(Mathf.CeilToInt(value));
            }
        }
        #endregion
    }
}

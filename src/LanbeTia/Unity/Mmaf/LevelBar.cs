/*
 * Shows a fighter's experience as a progress bar with a text readout. Awake caches the text and
 * child bar and subscribes to the bar's value updates. InitialiseExp sets the target, and
 * IncreaseExp animates gains. Each bar update rewrites the label and re-raises the value through
 * UpdatedValue unless the fighter is at max level.
 */
using System;
using UnityEngine;
using Text = UnityEngine.UI.Text;

namespace LanbeTia.Unity.Mmaf
{
    public class LevelBar : MonoBehaviour
    {
        const int IncreaseSpeed = 150;

        #region Events
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action<float> UpdatedValue = arg => { };
        #endregion // Events

        ProgressBar m_ExpBar;
        Text m_TxtExp;
        int m_NextExp;
        bool m_IsMax;

        void Awake()
        {
            m_TxtExp = transform.FindComponent<Text>("TxtExp");
            m_ExpBar = GetComponentInChildren<ProgressBar>();
            m_ExpBar.UpdatedValue += OnUpdatedExpValue;
        }

        public void InitialiseExp(int currentExp, FighterLevel level)
        {
            // A null level means there is no next level; the bar is then set to 1 of 1 so it shows
            // full.
            m_IsMax = level == null;

            if (level != null)
            {
                m_NextExp = level.Exp;
            }
            else
            {
                m_NextExp = 1;
                currentExp = 1;
            }

            m_ExpBar.SetMax(m_NextExp);
            m_ExpBar.IncreaseTo(currentExp);
        }

        public void IncreaseExp(int exp, Action callback)
        {
            m_ExpBar.IncreaseBy(exp, speed:IncreaseSpeed, callback:callback);
        }

        public void StopAnimating()
        {
            m_ExpBar.StopAllTweens();
            StopAllCoroutines();
        }

        void OnUpdatedExpValue(float value)
        {
            var darkGrey = RGB.Get(Colour.DarkGrey);

            if (!m_IsMax)
            {
                var val = (int)value;

                // N0 formats with group separators and no decimals, e.g. 12500 becomes 12,500 in
                // an English culture.
                var needed = m_NextExp.ToString("N0");
                var total = val.ToString("N0");

                var nb = total.Recolour(darkGrey);
                var xp = nb + " / " + needed;
                m_TxtExp.text = xp;

                // UpdatedValue is raised only below max level; at max only the label changes.
                UpdatedValue(value);
            }
            else
            {
                m_TxtExp.text = "Max Level!".Recolour(darkGrey);
            }
        }
    }
}

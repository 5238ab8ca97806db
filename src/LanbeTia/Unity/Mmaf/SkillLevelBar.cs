/*
 * Shows a skill's experience across three bars, one per level, with dividers lit for levels
 * already passed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Progress bar for a skill.
    /// </summary>
    public class SkillLevelBar : MonoBehaviour
    {
        /// <summary>
        /// The components.
        /// </summary>
        private RectTransform m_Transform;
        private List<OnOffToggle> m_Dividers;
        private List<ProgressBar> m_Bars;

        /// <summary>
        /// <see cref="MonoBehaviour"/> awakecallback.
        /// </summary>
        private void Awake()
        {
            m_Transform = transform.ToRect();

            m_Bars = new List<ProgressBar>()
            {
                m_Transform.FindComponent<ProgressBar>("Bar1"),
                m_Transform.FindComponent<ProgressBar>("Bar2"),
                m_Transform.FindComponent<ProgressBar>("Bar3"),
            };

            m_Dividers = m_Transform.FindComponents<OnOffToggle>("Dividers");
        }

        public void Initialise(Skill skill)
        {
            var currentLevel = skill.GetCurrentLevel();
            var currentExp = 0;

            for (int i = 0; i < m_Bars.Count; i++)
            {
                // GetMaxExpForLevel is used as a cumulative threshold, and each bar's max is the
                // gap since the previous one. For example, thresholds 100, 300 and 600 at level 1
                // with 180 exp give a full first bar of 100, a second bar of max 200 filled to 80,
                // and an empty third bar of 300.
                var maxExp = skill.GetMaxExpForLevel(i);

                m_Bars[i].SetMax(maxExp - currentExp);
                // Each bar is reset to zero first so that a reused bar doesn't keep an earlier
                // skill's fill.
                m_Bars[i].IncreaseTo(0f, 0f, 0f);

                if (currentLevel > i)
                {
                    m_Bars[i].IncreaseTo(maxExp, 0f, 0f);
                }
                else if (currentLevel == i)
                {
                    var remainingExp = skill.GetCurrentExp() - currentExp;
                    m_Bars[i].IncreaseTo(remainingExp, 1f, 0f);
                }

                currentExp = maxExp;
            }

            for (int i = 0; i < m_Dividers.Count; i++)
            {
                // Divider i lights only once the level is above i.
                m_Dividers[i].SetState(i < currentLevel);
            }
        }
    }
}

/*
 * Shows a row of stars for how many training objectives are currently complete, plus a summary
 * line for the objective being worked on. Initialise stores the objectives, sets the starting star
 * count and forces a first redraw; until it runs, Refresh does nothing and Toggle keeps the
 * display hidden. Each Refresh checks every objective against a tracker taken from a shared
 * singleton, counts the successes and passes that count to UpdateTo. UpdateTo lights the stars,
 * spawns a gained or lost effect when the count changes, and rewrites the summary text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class ObjectiveDisplay : MonoBehaviour
    {
        [SerializeField] private GameObject m_FxGainedPrefab;
        [SerializeField] private GameObject m_FxLostPrefab;

        private List<RectTransform> m_Stars;
        private RectTransform m_Transform;
        private Text m_TxtSummary;

        private List<TrainingObjective> m_Objectives;
        private int m_LastCount;

        /// <summary>
        /// True when any objective is a SparringObjective; GetCompleteCount then recalculates the
        /// match stamp's in-fight results before the objectives read it.
        /// </summary>
        private bool m_RequiresMatchStamp;
        /// <summary>
        /// True when any objective has Forward set; it decides the starting count and how the star
        /// count maps to a summary index.
        /// </summary>
        private bool m_Forward;

        private bool Initialised
        {
            get { return m_Objectives != null; }
        }

        public ObjectiveDisplay()
        {
        }

        private void Awake()
        {
            m_Transform = transform.ToRect();
            m_Stars = m_Transform.FindComponents<RectTransform>("Progress/Stars");
            m_TxtSummary = m_Transform.FindComponent<Text>("Summary/Txt");
        }

        public void Initialise<T>(List<T> objectives) where T : TrainingObjective
        {
            m_RequiresMatchStamp = objectives.Exists(o => o is SparringObjective);
            m_Objectives = objectives.Extract(o => o as TrainingObjective);

            m_Forward = objectives.Exists(o => o.Forward);
            // Forward displays start at zero and count up; the others start full, so three
            // objectives give 3. Because this first Refresh is forced, the stars are drawn even
            // when the count equals this start, and no effect is spawned in that case.
            m_LastCount = m_Forward ? 0 : objectives.Count;

            Refresh(true);
        }

        public void Toggle(bool state)
        {
            // The display stays hidden before Initialise, whatever state is passed.
            m_Transform.SetActive(state && Initialised);
        }

        public void Refresh(bool force = false)
        {
            if (Initialised)
            {
                UpdateTo(GetCompleteCount(), force);
            }
        }

        private void UpdateTo(int stars, bool force)
        {
            // Nothing is redrawn when the count is unchanged, unless the call is forced.
            if (m_LastCount != stars || force)
            {
                for (int i = 0; i < m_Stars.Count; i++)
                {
                    if (m_Stars[i] != null)
                    {
                        // Stars light in order from index 0, so a count of 2 shows stars 0 and 1
                        // and hides the rest.
                        m_Stars[i].SetActive(i < stars);
                    }
                    else
                    {
                        Debug.LogError("Star " + i + " is missing!!");
                    }
                }

                // The effect is placed on the star at index count minus one, floored at 0, so a
                // drop from 1 to 0 also uses star 0.
                int index = Mathf.Max(stars - 1, 0);
                if (stars > m_LastCount)
                {
                    SpawnFx(m_FxGainedPrefab, m_Stars[index]);
                }
                else if (stars < m_LastCount)
                {
                    SpawnFx(m_FxLostPrefab, m_Stars[index]);
                }

                // Stored before the summary is written, so the next call compares against this
                // count.
                m_LastCount = stars;

                // A display that is not forward, with nothing complete, shows the localised
                // failure text.
                if (stars <= 0 && !m_Forward)
                {
                    m_TxtSummary.LocaliseText("combat-objectives-failed");
                }
                else
                {
                    if (!m_Forward)
                    {
                        // Not forward, the count is shifted down by one: 3 complete shows
                        // objective 2's summary. Forward, the count is used as is: 1 complete
                        // shows objective 1's. Either way the index is clamped against the list
                        // first.
                        stars--;
                    }

                    int objIndex = stars.Clamp(m_Objectives);
                    m_TxtSummary.text = m_Objectives[objIndex].Summary.ToUpper();
                }

                m_Transform.StretchToFitWidth(m_TxtSummary);
            }
        }

        private int GetCompleteCount()
        {
            if (m_RequiresMatchStamp)
            {
                Singleton<CombatInfo>.Instance.Match.Stamp.CalculateInFightResults();
            }

            // Update is called on every objective during the count.
            var finished = m_Objectives.FindAll(o => IsComplete(o));
            return finished.Count;
        }

        private bool IsComplete(TrainingObjective objective)
        {
            var result = objective.Update(GetTracker(objective));
            return result.Success;
        }

        private object GetTracker(TrainingObjective objective)
        {
            // Minigame objectives are checked against the current minigame score, sparring ones
            // against the match stamp, and any other kind gets null.
            if (objective is MinigameObjective)
            {
                return Singleton<TrainingInfo>.Instance.MinigameCurrentScore;
            }
            if (objective is SparringObjective)
            {
                return Singleton<CombatInfo>.Instance.Match.Stamp;
            }
            return null;
        }

        private void SpawnFx(GameObject prefab, Transform star)
        {
            var fx = Utilities.Clone<UiEffect>(prefab);

            var fxTransform = fx.GetRect();
            // Parented without keeping world values; zeroing the anchored position and size delta
            // then fits the effect to its anchors inside the star.
            fxTransform.SetParent(star, false);

            fxTransform.anchoredPosition = Vector2.zero;
            fxTransform.sizeDelta = Vector2.zero;
        }
    }
}

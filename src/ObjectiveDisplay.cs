/*
 * Shows training objective progress as a row of stars and one summary line. Initialise records
 * whether any objective is a sparring one and whether any is forward-looking, then Refresh counts
 * the completed objectives and redraws. The summary names the highest completed objective, or,
 * with forward objectives, the next one.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveDisplay : MonoBehaviour
{
	List<RectTransform> m_Stars;
	RectTransform m_Transform;
	Text m_TxtSummary;

	List<TrainingObjective> m_Objectives;
	bool m_RequiresMatchStamp;
	bool m_Forward;

    bool Initialised { get { return m_Objectives != null; } }

	void Awake()
	{
		m_Transform = transform.ToRect();
		m_Stars = m_Transform.FindComponents<RectTransform>("Progress/Stars");
		m_TxtSummary = m_Transform.FindComponent<Text>("Summary/Txt");
	}

	public void Initialise<T>(List<T> objectives) where T : TrainingObjective
	{
		m_RequiresMatchStamp = objectives.Exists(o => o is SparringObjective);
		m_Objectives = objectives.Extract(o => (TrainingObjective)o);
		m_Forward = objectives.Exists(o => o.Forward);

		Refresh();
	}

	public void Toggle(bool state)
	{
		// Stays hidden before Initialise, whatever state is asked for.
		m_Transform.SetActive(state && Initialised);
	}

	public void Refresh()
	{
        if (Initialised)
        {
            UpdateTo(GetCompleteCount());
        }
	}

	void UpdateTo(int stars)
	{
		for (int i = 0; i < m_Stars.Count; i++)
		{
			m_Stars[i].SetActive(i < stars);
		}

		if (stars <= 0 && !m_Forward)
        {
            m_TxtSummary.LocaliseText("combat-objectives-failed");
		}
		else
		{
		    // Without forward objectives, n completions show objective n-1, the last one met: 2 of
		    // 3 done shows index 1. With forward objectives, index n is shown, which is the next
		    // one.
		    if (!m_Forward)
			{
                stars--;
			}

            var index = MathsExtensions.Clamp(stars, m_Objectives);
       		   	
        	m_TxtSummary.text = m_Objectives[index].Summary.ToUpper();
		}

      	m_Transform.StretchToFitWidth(m_TxtSummary);
	}

    int GetCompleteCount()
    {
		// When PlayerKOSubGateKeeper() is true, every objective counts as complete without being
		// checked.
		if (CombatInfo.Instance.PlayerKOSubGateKeeper())
		{
			return m_Objectives.Count;
		}

        if (m_RequiresMatchStamp)
        {
            // Stamp results are calculated before IsComplete runs, because IsComplete hands the
            // stamp to sparring objectives.
            CombatInfo.Instance.Match.Stamp.CalculateResults();
        }

        return m_Objectives.FindAll(o => IsComplete(o)).Count;
    }

    bool IsComplete(TrainingObjective objective)
    {
        return objective.Update(GetTracker(objective)).Success;
    }

    object GetTracker(TrainingObjective objective)
    {
        // Minigame objectives are checked against the current score, sparring ones against the
        // match stamp, and any other kind gets null.
        if (objective is MinigameObjective)
        {
            return TrainingInfo.Instance.MinigameCurrentScore;
        }
        else if (objective is SparringObjective)
        {
            return CombatInfo.Instance.Match.Stamp;
        }
        return null;
    }
}

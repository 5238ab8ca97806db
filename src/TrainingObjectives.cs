/*
 * Shows one of a session's three objectives at a time and steps through them with animations and
 * particle effects as they complete. Most sessions count up from the first objective. When the
 * first objective is a SparringObjective with Forward false, the panel counts down from the third.
 * CheckObjectives compares the completed count from TrainingInfo with the current index and calls
 * Complete when the index moves.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;
using Text = UnityEngine.UI.Text;
using Image = UnityEngine.UI.Image;

public class TrainingObjectives : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> m_Completes;

    [SerializeField]
    private List<Sprite> m_Empties;

    private List<ParticleEffect> m_Effects;

    private List<string> m_Summaries;

    private AnimationPlayer m_Player;

    private Text m_TxtSummary;

    private Image m_ImgEmpty;

    private Image m_ImgComplete;

    /// <summary>
    /// Counting forward, the index runs from 0 to 3, where 3 means all are done; in reverse it runs
    /// from 2 down to -1. UpdateObjective clamps it to the range 0 to 2.
    /// </summary>
    private int m_CurrentIndex;

    private bool m_Forward = true;

    private void Awake()
    {
        m_Effects = transform.FindComponents<ParticleEffect>("Icon/Effects");
        m_TxtSummary = transform.FindComponent<Text>("Body/Txt");
        m_ImgEmpty = transform.FindComponent<Image>("Icon/ImgBg");
        m_ImgComplete = transform.FindComponent<Image>("Icon/ImgIcon");
        m_Player = GetComponent<AnimationPlayer>();
    }

    public void Initialise()
    {
        this.SetActive(Singleton<TrainingInfo>.Instance.InTraining);

        var objectives = Singleton<TrainingInfo>.Instance.Session.Objectives;
        m_Summaries = objectives.Extract(o => o.Summary);

        var gatekeeper = objectives[0] as SparringObjective;
        // Only the first objective decides the direction; any other objective type runs forward.
        m_Forward = gatekeeper == null || gatekeeper.Forward;
        m_CurrentIndex = m_Forward ? 0 : 2;

        UpdateObjective();

        if (m_Forward)
        {
            m_Player.Play("Enter");
        }
        else
        {
            m_Player.Play("Complete");
        }
    }

    public void CheckObjectives()
    {
        var completed = Singleton<TrainingInfo>.Instance.GetCompletedObjectives(false).Count;

        if (m_Forward)
        {
            // Example: at index 0 with 2 completed, the index becomes 1, Complete plays effect 1,
            // and the index moves on to 2.
            if (completed > m_CurrentIndex)
            {
                m_CurrentIndex = completed - 1;
                Complete();
            }
        }
        else
        {
            // Example: at index 2 with 2 completed, the count becomes 1, which is below 2, so the
            // index drops to 1.
            completed--;
            if (completed < m_CurrentIndex)
            {
                m_CurrentIndex = completed;
                Complete();
            }
        }
    }

    private void UpdateObjective()
    {
        var index = Mathf.Clamp(m_CurrentIndex, 0, 2);

        m_TxtSummary.text = m_Summaries[index];
        m_ImgEmpty.sprite = m_Empties[index];
        m_ImgComplete.sprite = m_Completes[index];
    }

    private void Complete()
    {
        StopAllCoroutines();
        m_Player.StopAnimations();

        if (m_Forward)
        {
            UpdateObjective();
            m_Effects[m_CurrentIndex].Play();
            m_CurrentIndex++;

            m_Player.Play("Complete", () =>
            {
                // Once the index reaches 3, the panel stays on the Complete animation and does not
                // cycle to another objective.
                if (m_CurrentIndex < 3)
                {
                    m_Player.Play("Exit", () =>
                    {
                        UpdateObjective();
                        m_Player.Play("Enter");
                    });
                }
            });
        }
        else
        {
            m_Player.Play("Exit", () =>
            {
                UpdateObjective();

                // In reverse, EnterFull plays while the index is 0 or more, and plain Enter plays
                // once it falls below 0.
                if (m_CurrentIndex >= 0)
                {
                    m_Player.Play("EnterFull");
                }
                else
                {
                    m_Player.Play("Enter");
                }
            });
        }
    }
}

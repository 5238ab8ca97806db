/*
 * Shows one requirement's summary text under a three-step star bar filled to the given star count;
 * Awake must have found both before Initialise runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingObjectiveItem : MonoBehaviour
{
    ProgressBar m_Stars;
    Text m_TxtSummary;

    void Awake()
    {
        m_Stars = GetComponentInChildren<ProgressBar>();
        m_TxtSummary = transform.FindComponent<Text>("Body/Summary/Txt");
    }

    public void Initialise(Requirement requirement, int stars)
    {
        m_Stars.SetMax(3);
        m_Stars.IncreaseTo(stars);
        m_TxtSummary.text = requirement.Summary;
    }
}

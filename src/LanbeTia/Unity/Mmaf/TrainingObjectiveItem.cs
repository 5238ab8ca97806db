/*
 * Shows one training objective as its summary text and a star bar.
 */
using UnityEngine;
using Text = UnityEngine.UI.Text;

namespace LanbeTia.Unity.Mmaf
{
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
            // The maximum is fixed at 3, so stars fills a fraction of three; SessionOverviewDialog
            // passes the objective's 1-based position.
            m_Stars.SetMax(3f);
            m_Stars.IncreaseTo(stars);
            m_TxtSummary.text = requirement.Summary;
        }
    }
}

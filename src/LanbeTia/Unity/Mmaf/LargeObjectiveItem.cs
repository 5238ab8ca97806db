/*
 * Shows a requirement's summary in a child Text. Awake finds and caches that Text at
 * "Summary/Txt", so Initialise only works once Awake has run.
 */
namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;

    // Helpers.
    using Text = UnityEngine.UI.Text;

    public class LargeObjectiveItem : MonoBehaviour
    {
        private Text m_TxtSummary;

        private void Awake()
        {
            m_TxtSummary = transform.FindComponent<Text>("Summary/Txt");
        }

        public void Initialise(Requirement requirement)
        {
            m_TxtSummary.text = requirement.Summary;
        }
    }
}

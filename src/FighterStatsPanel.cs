/*
 * Fills the fighter stats view with fighting styles, the win and loss record, and a three-part
 * breakdown of strikes, takedowns and submissions. The breakdown is shown both as percentage texts
 * and as a pie chart. Awake resolves the text fields and the chart by path under this panel, and
 * Initialise must run after it to write a profile's values into them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class FighterStatsPanel : HudPanel
{
    [SerializeField] private Color m_StrikeColour;
    [SerializeField] private Color m_SubmissionColour;
    [SerializeField] private Color m_TakedownColour;

    private List<Text> m_TxtStyles;
    private Text m_TxtLosses;
    private Text m_TxtWins;
    private Text m_TxtSubmissions;
    private Text m_TxtTakedowns;
    private Text m_TxtStrikes;
    private Text m_TxtChart;

    private PieChart m_Chart;
    #region AWAKE METHODS ---------------------------------------------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();

        m_TxtStyles = new List<Text>()
        {
            m_Transform.FindComponent<Text>("Styles/Txt1"),
            m_Transform.FindComponent<Text>("Styles/Txt2")
        };
        m_TxtLosses = m_Transform.FindComponent<Text>("Record/Losses/TxtValue");
        m_TxtWins = m_Transform.FindComponent<Text>("Record/Wins/TxtValue");
        m_TxtSubmissions = m_Transform.FindComponent<Text>("Data/Submissions/TxtPercent");
        m_TxtTakedowns = m_Transform.FindComponent<Text>("Data/Takedowns/TxtPercent");
        m_TxtStrikes = m_Transform.FindComponent<Text>("Data/Strikes/TxtPercent");

        m_Chart = m_Transform.GetComponentInChildren<PieChart>();
        m_TxtChart = m_Chart.transform.FindComponent<Text>("Txt");
    }
    #endregion ------------------------------------------------------------------------------------------ AWAKE METHODS

    #region INITIATION METHODS ----------------------------------------------------------------------------------------

    public void Initialise(FighterProfile profile)
    {
        List<Discipline> disciplines = profile.GetDisciplineStyles();
        // There are two style slots, and each is shown only when a discipline exists for it. A
        // profile with one discipline shows Txt1 and hides Txt2, and disciplines beyond the second
        // are not displayed.
        for (int i = 0; i < m_TxtStyles.Count; i++)
        {
            m_TxtStyles[i].SetActive(i < disciplines.Count);

            if (i < disciplines.Count)
            {
                m_TxtStyles[i].text = disciplines[i].ToLongLocalisedString();
            }
        }

        // N0 gives whole numbers with group separators and no decimals, so 1234 wins read as 1,234
        // under an English culture.
        m_TxtLosses.text = profile.State.Losses.ToString("N0");
        m_TxtWins.text = profile.State.Wins.ToString("N0");

        // The colour list and the text list share one index order: strikes, takedowns,
        // submissions. Percentage i is written to texts[i] in colours[i], and the same colour list
        // goes to the chart, so each text matches its slice.
        List<Color> colours = new List<Color>()
        {
            m_StrikeColour,
            m_TakedownColour,
            m_SubmissionColour
        };
        List<Text> texts = new List<Text>()
        {
            m_TxtStrikes,
            m_TxtTakedowns,
            m_TxtSubmissions
        };

        List<float> percentages = profile.History.GetChartData();
        for (int i = 0; i < percentages.Count; i++)
        {
            // N0 rounds the value, so 62.6 is shown as 63%.
            texts[i].text = percentages[i].ToString("N0") + "%";
            texts[i].color = colours[i];
        }

        m_TxtChart.LocaliseText("chart-title", profile.State.TotalFights);
        m_Chart.Initialise(percentages, colours);
    }
    #endregion ------------------------------------------------------------------------------------- INITIATION METHODS
}

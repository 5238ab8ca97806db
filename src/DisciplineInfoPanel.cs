/*
 * Info panel that shows a training discipline's name in its title text and its summary in its body
 * text.
 */
using UnityEngine.UI;

public class DisciplineInfoPanel : HudPanel
{
    private Text m_TxtSummary;
    private Text m_TxtTitle;

    protected override void Awake()
    {
        base.Awake();
        m_TxtSummary = m_Transform.FindComponent<Text>("Body/Txt");
        m_TxtTitle = m_Transform.FindComponent<Text>("Title/Txt");
    }

    public void Initialise(TrainingDiscipline discipline)
    {
        m_TxtSummary.text = discipline.Summary;
        m_TxtTitle.text = discipline.Name;
    }

}

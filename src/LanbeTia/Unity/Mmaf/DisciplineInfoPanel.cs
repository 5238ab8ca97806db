namespace LanbeTia.Unity.Mmaf {

  // Libraries.
  using UnityEngine;
  using UnityEngine.UI;

  // Object representing a panel where the player can preview a starting
  // discipline when they are beginning a new session.
  public class DisciplineInfoPanel : HudPanel {

    /* MEMBERS */

    private Text m_TxtSummary;
    private Text m_TxtTitle;

    /* INTERFACE (UNITY) */
    
    protected override void Awake() {
      base.Awake();
      this.m_TxtSummary = this.m_Transform.FindComponent<Text>("Body/Txt");
      this.m_TxtTitle = this.m_Transform.FindComponent<Text>("Title/Txt");
    }

    /* METHODS */
    
    public void Initialise(TrainingDiscipline discipline) {
      this.m_TxtSummary.text = discipline.Summary;
      this.m_TxtTitle.text = discipline.Name;
    }
  }
}

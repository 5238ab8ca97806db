namespace LanbeTia.Unity.Mmaf {

  // Libraries.
  using System;
  using UnityEngine;
  using System.Collections.Generic;

  /* NOTES

  This class represents a popup used to select disciplines.

  A player must select two disciplines from a collection of available disciplines.

  */

  // Object representing a panel in the game's HUD where the player can choose their a discipline
  // for their fighter.
  public class ChooseDisciplinePanel : FighterCreationPanel {

    /* MEMBERS */

    private List<TrainingDiscipline> m_ChosenDisciplines;
    private DisciplineTilePanel m_DisciplinePanel;
    private RectButton m_BtnContinue;
    
    /* INTERFACE (UNITY) */

    protected override void Awake() {
      base.Awake();
      this.m_ChosenDisciplines = new List<TrainingDiscipline>();
      this.m_DisciplinePanel = base.GetComponentInChildren<DisciplineTilePanel>();
      this.m_DisciplinePanel.Selected += this.OnDisciplineSelected;
    }

    /* METHODS - HudPanel */
    
    public override void Show(TransitionDirection direction, Action callback) {
      // Two completions are awaited: the base transition and the populated discipline panel.
      Task task = new Task(2, callback);
      base.Show(direction, task.Increment);
      List<TrainingDiscipline> chooseableDisciplines = this.GetChooseableDisciplines();
      this.m_DisciplinePanel.ToggleAutoScrolling(!PrefabSingleton<TutorialManager>.Instance.IsComplete());
      this.m_DisciplinePanel.Populate(chooseableDisciplines, direction, task.Increment);
      // Earlier choices are kept across shows, so highlights are restored from the chosen list.
      this.m_DisciplinePanel.SetHighlighted(this.m_ChosenDisciplines);
      this.RefreshBtnContinue();
    }

    /* INTERFACE */
    
    // Method called to set the continue button for this panel.
    public void SetBtnContinue(RectButton btnContinue) {
      this.m_BtnContinue = btnContinue;
    }

    /* METHODS */

    // Method called to refresh the continue button.
    private void RefreshBtnContinue() {
      // Continue is available only with exactly two disciplines chosen; a third selection is
      // allowed but hides it.
      this.m_BtnContinue.Toggle(this.m_ChosenDisciplines.Count == 2);
    }

    // Method called when a discipline is selected.
    private void OnDisciplineSelected(DisciplineTile tile) {
      // A tile acts as a toggle; choosing it again removes it from the list.
      if (this.m_ChosenDisciplines.Contains(tile.Item)) {
        this.m_ChosenDisciplines.Remove(tile.Item);
      } else {
        this.m_ChosenDisciplines.Add(tile.Item);
      }
      this.m_DisciplinePanel.SetHighlighted(this.m_ChosenDisciplines);
      List<Discipline> disciplines = this.m_ChosenDisciplines.Extract(d => d.Type);
      // State is updated on every toggle, so it can hold zero, one, two or more disciplines.
      this.m_Profile.State.SetDisciplines(disciplines, true);
      this.RefreshBtnContinue();
    }
    
    // Method used to get the list of chooseable starting disciplines.
    // No list of starting disciplines may include discipline None.
    private List<TrainingDiscipline> GetChooseableDisciplines() {
      List<TrainingDiscipline> trainingDisciplines = Singleton<Data>.Instance.Training.Disciplines;
      // The shared data list is mutated in place, so None is removed from the stored disciplines
      // as well.
      trainingDisciplines.RemoveAll(d => d.Type == Discipline.None);
      return trainingDisciplines;
    }
  }
}

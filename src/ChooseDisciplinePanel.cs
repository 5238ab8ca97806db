/*
 * Fighter-creation step where the player chooses training disciplines, with the continue button
 * enabled only when exactly two are chosen. Choices live in a local list that is kept between
 * shows. Each tile click toggles the discipline in or out of that list, re-highlights the whole
 * set and writes the chosen types to the profile state. The continue button comes from outside
 * through SetBtnContinue and must be set before Show or any selection, since UpdateBtnContinue
 * uses it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ChooseDisciplinePanel : FighterCreationPanel
{
    private List<TrainingDiscipline> m_ChosenDisciplines;
    private DisciplineIconPanel m_DisciplinePanel;
    private RectButton m_BtnContinue;

    protected override void Awake()
    {
        base.Awake();
        m_ChosenDisciplines = new List<TrainingDiscipline>();
        m_DisciplinePanel = GetComponentInChildren<DisciplineIconPanel>();
        m_DisciplinePanel.Selected += OnDisciplineSelected;
    }

    public override void Show(TransitionDirection direction, Action callback)
    {
        var task = new Task(2, callback);
        base.Show(direction, task.Increment);

        m_DisciplinePanel.Populate(GetChooseableDisciplines(), direction, task.Increment);
        m_DisciplinePanel.SetHighlighted(m_ChosenDisciplines);
        UpdateBtnContinue();
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        base.Transition(type, direction, callback);

        // Only the highlights are cleared on exit; the chosen list is kept, and Show reapplies it.
        if (type == TransitionType.Exit)
        {
            m_DisciplinePanel.RemoveHighlights();
        }
    }

    public void SetBtnContinue(RectButton btnContinue)
    {
        m_BtnContinue = btnContinue;
    }

    private void UpdateBtnContinue()
    {
        // Any count other than two, whether one or three, disables the button.
        m_BtnContinue.Toggle(m_ChosenDisciplines.Count == 2);
    }

    private void OnDisciplineSelected(DisciplineIconTile tile)
    {
        if (m_ChosenDisciplines.Contains(tile.Item))
        {
            m_ChosenDisciplines.Remove(tile.Item);
        }
        else
        {
            // Only adding a discipline plays the fighter's discipline preview; removing one leaves
            // it as it is.
            m_Fighter.Discipline(tile.Item.Type);
            m_ChosenDisciplines.Add(tile.Item);
        }

        m_DisciplinePanel.SetHighlighted(m_ChosenDisciplines);

        var disciplines = m_ChosenDisciplines.Extract(d => d.Type);
        m_Profile.State.SetDisciplines(disciplines);

        UpdateBtnContinue();
    }
    private List<TrainingDiscipline> GetChooseableDisciplines()
    {
        var disciplines = Data.Instance.Training.Disciplines;
        // Entries whose type is None are dropped before the list is returned.
        disciplines.RemoveAll(d => d.Type == Discipline.None);
        return disciplines;
    }
}

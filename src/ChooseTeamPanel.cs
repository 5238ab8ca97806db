/*
 * Fighter-creation step for picking a team. It reads and writes the profile's TeamState, which is
 * captured in Initialise, so Initialise must run before Show. Show lists all teams, selects the
 * current one and shows its info without the buy banner.
 */
using System;

public class ChooseTeamPanel : FighterCreationPanel
{
    private TeamIconPanel m_TeamPanel;
    private TeamInfoPanel m_InfoPanel;
    private TeamState m_TeamState;

    protected override void Awake()
    {
        base.Awake();
        m_TeamPanel = GetComponentInChildren<TeamIconPanel>();
        m_InfoPanel = GetComponentInChildren<TeamInfoPanel>();
        m_TeamPanel.Selected += OnTeamSelected;
    }

    public override void Initialise(FighterProfile profile)
    {
        base.Initialise(profile);
        m_TeamState = profile.Team;
    }

    public override void Show(TransitionDirection direction, Action callback)
    {
        var task = new Task(2, callback);
        base.Show(direction, task.Increment);

        var teams = Data.Instance.Teams.AllTeams;
        m_TeamPanel.Populate(teams, direction, task.Increment);
        m_TeamPanel.SetSelected(m_TeamState.CurrentTeam.Id);
        m_InfoPanel.Initialise(m_TeamState.CurrentTeam, false);

        m_Fighter.ResetAnimation();
    }

    private void OnTeamSelected(TeamIconTile tile)
    {
        var item = tile.Item;
        // Clicking the team that is already current is ignored.
        if (m_TeamState.CurrentTeam.Id != item.Id)
        {
            m_TeamPanel.SetSelected(item.Id);
            m_InfoPanel.Initialise(item, false);
            m_TeamState.SetTeam(item);
        }
    }
}

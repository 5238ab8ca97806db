/* UnityEngine */  using UnityEngine;
/* System */       using System;
/* System.Collections.Generic */   using System.Collections.Generic;

/// <summary>
/// Team leaderboard panel; the preview fighter shows the head coach of the selected team, passed
/// out through EquipFighter.
/// </summary>
public class LeaderboardTeamPanel : HudPanel {

    #region Events
    public event Action<CustomiseState, Action> EquipFighter = delegate {};
    #endregion

    private RankedTeamPanel         m_TeamPanel;
    private List<RankedTeam>        m_Teams;

    protected override void Awake() {
        base.Awake();

        m_TeamPanel         = GetComponentInChildren<RankedTeamPanel>();
        m_TeamPanel.Selected    += OnTeamSelected;
    }

    public void SetAsLoading(Action callback) {
        Initialise(new List<RankedTeam>());
        Show(TransitionDirection.None, callback);
        ToggleSpinner(true);
    }

    public void Initialise(List<RankedTeam> teams) { m_Teams = teams; }

    public override void Show(TransitionDirection direction, Action callback) {
        // Counts three completions: the base show transition, the list populate and the head coach
        // equip.
        Task tasker = new Task(3, callback);
        base.Show(direction, tasker.Increment);

        ToggleSpinner       (false);
        // The player's current team is highlighted and selected, and its head coach is equipped.
        Team userTeam       = GameState.Fighter.Team.CurrentTeam;

        m_TeamPanel         .Populate(m_Teams, direction, tasker.Increment);
        m_TeamPanel         .SetHighlighted(userTeam.Id);
        m_TeamPanel         .SetSelected(userTeam.Id);

        RefreshFighter      (userTeam, tasker.Increment);
    }

    public void ScrollToMe(Action callback)             { m_TeamPanel.ScrollTo(GameState.Fighter.Team.CurrentTeam.Id, callback); }
    public void SnapToMe()                              { m_TeamPanel.SnapTo(GameState.Fighter.Team.CurrentTeam.Id); }

    private void OnTeamSelected(RankedTeamTile tile) {
        // Reselecting the current tile is ignored; otherwise input stays off until the new head
        // coach's equipment has been applied.
        if (m_TeamPanel.SelectedId != tile.Id) {
            m_TeamPanel.SetSelected(tile.Item);
            MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
            RefreshFighter(tile.Item.Team, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
        }
    }

    /// <summary>
    /// Builds a profile from the team's head coach and raises EquipFighter with that profile's
    /// customisation.
    /// </summary>
    private void RefreshFighter(Team team, Action callback) {
        FighterProfile profile = new FighterProfile(team.HeadCoach);
        EquipFighter(profile.Customisation, callback);
    }

    public void ToggleSpinner(bool state) {
        m_TeamPanel.ToggleLoader(state);
    }

    public void ToggleMessage(string message) {
        m_TeamPanel.ToggleMessage(message);
    }
}

/*
 * Shows every team as a tile, with the player's current team highlighted and selected, and lets
 * the player pick another team and confirm a switch. Selecting a tile changes only the info panel
 * and m_SelectedTeam. Confirming the switch dialog writes that team to the fighter, then passes
 * through VoidEnvironment to GymEnvironment and plays the Flythrough camera path before opening
 * GymHud.
 */
using System;
using UnityEngine;

public class TeamHud : HudController
{
    public static readonly Cost SwitchTeamCost = new Cost(CurrencyType.Soft, 50000);

    private TeamIconPanel m_TeamPanel;
    private TeamInfoPanel m_InfoPanel;

    private Team m_SelectedTeam;

    protected override void Awake()
    {
        base.Awake();
        m_TeamPanel = GetComponentInChildren<TeamIconPanel>();
        m_InfoPanel = GetComponentInChildren<TeamInfoPanel>();

        m_InfoPanel.SwitchTeam += OnSwitchTeam;
        m_TeamPanel.Selected += OnTeamSelected;
    }

    protected override void Start()
    {
        base.Start();
        BeginScreen();
    }

    protected override void BeginScreen(bool enableInput = true, Action callback = null)
    {
        // The count of 2 matches the base start and RefreshScreen, which both receive
        // task.Increment; input is turned back on in the completion action.
        Task task = new Task(2, () =>
        {
            MonoSingleton<ButtonManager>.Instance.ToggleInput();
            callback.AttemptInvoke();
        });

        base.BeginScreen(false, task.Increment);
        RefreshScreen(task.Increment);
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        // The three increments come from the base transition and both panels, so callback is tied
        // to all three.
        Task task = new Task(3, callback);

        base.Transition(type, direction, task.Increment);
        m_TeamPanel.Transition(type, direction, task.Increment);
        m_InfoPanel.Transition(type, direction, task.Increment);
    }

    private void RefreshScreen(Action callback)
    {
        var teams = Data.Instance.Teams.AllTeams;
        Team team = GameState.Fighter.Team.CurrentTeam;

        // animate team tiles
        var direction = TransitionDirection.Forward;
        m_TeamPanel.Populate(teams, direction, callback);
        m_TeamPanel.SetHighlighted(team.Id);
        m_TeamPanel.SetSelected(team.Id);
        m_InfoPanel.Initialise(team, true);

        // The selection starts at the current team, so confirming a switch without picking another
        // team re-applies the current one.
        m_SelectedTeam = team;
    }

    // EVENTS
    public void OnSwitchTeam()
    {
        var dialog = PrefabSingleton<Dialogger>.Instance.Confirm();
        dialog.SetTitle("team-switch", GenericSubtitleKey);
        dialog.SetText("team-switch");
        dialog.BtnPrimary += () =>
        {
            GameState.Fighter.Team.SetTeam(m_SelectedTeam);
            ToEnvironment("VoidEnvironment", TransitionDirection.Forward, () =>
            {
                ToEnvironment("GymEnvironment", TransitionDirection.Forward, () =>
                {
                    MonoSingleton<CameraMan>.Instance.PlayPath("Flythrough", callback: () => ToScreen<GymHud>(false, TransitionDirection.Forward));
                });
            });
            dialog.Close();
        };
    }

    private void OnTeamSelected(TeamIconTile tile)
    {
        var item = tile.Item;
        // Tapping the tile that is already selected does nothing, which avoids setting up the info
        // panel again.
        if (m_TeamPanel.SelectedId != item.Id)
        {
            m_TeamPanel.SetSelected(item.Id);
            m_InfoPanel.Initialise(item, true);

            m_SelectedTeam = item;
        }
    }
}

/*
 * Shows the current fighter's profile screen by combining three child panels found under this
 * object: an avatar panel, a stats panel and a team panel. Show fills all three from
 * GameState.Fighter, and Transition runs this panel's own transition alongside the children's.
 * Button presses and the team panel's SwitchTeam event are passed outward as GoTo events, so
 * navigation is left to whoever subscribes.
 */
using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class FighterProfilePanel : HudPanel
{
    /// <summary>
    /// Each event starts with an empty handler, so it can be raised without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public event Action GoToNicknames = () => { };
    public event Action GoToSkills = () => { };
    public event Action GoToOwned = () => { };
    public event Action GoToTeam = () => { };


    private FighterAvatarPanel m_ProfilePanel;
    private FighterStatsPanel m_StatsPanel;
    private FighterTeamPanel m_TeamPanel;
    #region AWAKE METHODS ---------------------------------------------------------------------------------------------

    /// <summary>
    /// The child panels are looked up once here, so they must already exist under this object when
    /// it wakes. The team panel's switch request is forwarded as GoToTeam.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_ProfilePanel = GetComponentInChildren<FighterAvatarPanel>();
        m_StatsPanel = GetComponentInChildren<FighterStatsPanel>();
        m_TeamPanel = GetComponentInChildren<FighterTeamPanel>();

        m_TeamPanel.SwitchTeam += OnSwitchTeam;
    }
    #endregion ------------------------------------------------------------------------------------------ AWAKE METHODS

    #region PANEL METHODS ---------------------------------------------------------------------------------------------

    public override void Show(TransitionDirection direction, Action callback)
    {
        base.Show(direction, callback);

        FighterProfile profile = GameState.Fighter;

        m_ProfilePanel.Initialise(profile);
        m_StatsPanel.Initialise(profile);
        m_TeamPanel.Initialise(profile.Team.CurrentTeam);
    }
    /// <summary>
    /// The Task is sized to four because four Increment callbacks are handed out below: one for
    /// this panel and one for each child. Adding or removing a child transition means changing that
    /// count.
    /// </summary>
    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        Task task = new Task(4, callback);

        base.Transition(type, direction, task.Increment);
        m_ProfilePanel.Transition(type, direction, task.Increment);
        m_StatsPanel.Transition(type, direction, task.Increment);
        m_TeamPanel.Transition(type, direction, task.Increment);
    }
    #endregion ------------------------------------------------------------------------------------------ PANEL METHODS

    public void OnBtnNicknames(Interaction eventData)
    {
        GoToNicknames();
    }
    public void OnBtnSkills(Interaction eventData)
    {
        GoToSkills();
    }
    public void OnBtnOwned(Interaction eventData)
    {
        GoToOwned();
    }
    #region CALLBACK METHODS ------------------------------------------------------------------------------------------

    private void OnSwitchTeam()
    {
        GoToTeam();
    }
    #endregion ---------------------------------------------------------------------------------------- CALLBACK METHODS
}

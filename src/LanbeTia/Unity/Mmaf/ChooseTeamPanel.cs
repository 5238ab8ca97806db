/*
 * Lets the player pick one team or no team, with the profile's TeamState as the only record of the
 * choice. Initialise clears the team. Show fills the tiles in shuffled order, and every later
 * selection refreshes both the highlighted tile and the Continue button. The button is shared with
 * the HUD through SetBtnContinue, so that call must come before Show.
 */
using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    public class ChooseTeamPanel : FighterCreationPanel
    {
        private TeamTilePanel m_TeamPanel;

        private TeamState m_TeamState;

        private RectButton m_BtnContinue;

        protected override void Awake()
        {
            base.Awake();

            m_TeamPanel = GetComponentInChildren<TeamTilePanel>();
            m_TeamPanel.Selected += OnTeamSelected;
        }

        public override void Initialise(FighterProfile profile)
        {
            base.Initialise(profile);

            m_TeamState = profile.Team;
            // Clears any earlier team, so Continue stays disabled until the player picks a team
            // again.
            m_TeamState.SetTeam(null);
        }

        public override void Show(TransitionDirection direction, Action callback)
        {
            Task task = new Task(2, callback);
            base.Show(direction, task.Increment);

            List<Team> teams = Singleton<Data>.Instance.Teams.AllTeams;
            // Shuffles the teams each time the panel is shown, so the tile order differs between
            // visits.
            List<Team> shuffled = teams.Shuffle();

            // Auto-scrolling is on only while the tutorial is not complete.
            m_TeamPanel.ToggleAutoScrolling(!PrefabSingleton<TutorialManager>.Instance.IsComplete());
            m_TeamPanel.Populate(shuffled, direction, task.Increment);

            RefreshSelectedTeam();
            RefreshBtnContinue();
        }

        public void SetBtnContinue(RectButton btnContinue)
        {
            m_BtnContinue = btnContinue;
        }

        private void RefreshBtnContinue()
        {
            // Continue can be pressed only while a team is set.
            m_BtnContinue.Toggle(m_TeamState.CurrentTeam != null);
        }

        private void RefreshSelectedTeam()
        {
            m_TeamPanel.SetSelected(m_TeamState.CurrentTeam);
        }

        private void OnTeamSelected(TeamTile tile)
        {
            Team team = tile.Item;

            // Tapping the selected team again clears the choice. Tapping any other team replaces
            // it.
            if (m_TeamState.CurrentTeam != team) {
                m_TeamState.SetTeam(team);
            } else {
                m_TeamState.SetTeam(null);
            }

            RefreshSelectedTeam();
            RefreshBtnContinue();
        }
    }
}

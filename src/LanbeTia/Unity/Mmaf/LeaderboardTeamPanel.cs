/*
 * Team version of the leaderboard panel. Initialise stores the ranked teams, and Show fills the
 * inner RankedTeamPanel and highlights and selects the player's current team. Show then raises
 * EquipFighter with the customisation of a profile built from that team's head coach. Selecting a
 * different team tile does the same for that team, with input off until the equip callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class LeaderboardTeamPanel : HudPanel
	{
		#region Events

		public event Action<CustomiseState, Action> EquipFighter = delegate { };

		#endregion

		#region Fields

		// Components
		private RankedTeamPanel m_TeamPanel;

		// Data
		private List<RankedTeam> m_Teams;

		#endregion

		#region Setup/Teardown

		protected override void Awake()
		{
			base.Awake();

			// Content Pane
			m_TeamPanel = GetComponentInChildren<RankedTeamPanel>();
			m_TeamPanel.Selected += OnTeamSelected;
		}

		#endregion

		#region Logic

		/// <summary>
		/// Shows an empty list with a running spinner while data is fetched. The spinner is set
		/// after Show because Show clears it.
		/// </summary>
		public void SetAsLoading(Action callback)
		{
			Initialise(new List<RankedTeam>());
			Show(TransitionDirection.None, callback);
			ToggleSpinner(true);
		}

		public void Initialise(List<RankedTeam> teams)
		{
			m_Teams = teams;
		}

		public override void Show(TransitionDirection direction, Action callback)
		{
			// Three increments are handed out: one each to base Show, Populate and
			// RefreshFighter's equip callback.
			var task = new Task(3, callback);
			base.Show(direction, task.Increment);

			ToggleSpinner(false);

			// Start up the down list
			var teamProfile = GameState.Fighter.Team;

			var team = teamProfile.CurrentTeam;
			m_TeamPanel.Populate(m_Teams, direction, task.Increment);
			m_TeamPanel.SetHighlighted(team.Id);
			m_TeamPanel.SetSelected(team.Id);

			RefreshFighter(team, task.Increment);
		}

		public void ScrollToMe(Action callback)
		{
			var team = GameState.Fighter.Team;
			m_TeamPanel.ScrollTo(team.CurrentTeam.Id, callback);
		}

		public void SnapToMe()
		{
			var team = GameState.Fighter.Team;
			m_TeamPanel.SnapTo(team.CurrentTeam.Id);
		}

		#endregion

		#region UI Event Handlers

		private void OnTeamSelected(RankedTeamTile tile)
		{
			if (m_TeamPanel.SelectedId != tile.Id)
			{
				m_TeamPanel.SetSelected(tile.Item);

				ButtonManager.Instance.ToggleInput(false);
				RefreshFighter(tile.Item.Team, () => ButtonManager.Instance.ToggleInput(true));
			}
		}

		/// <summary>
		/// The head coach is turned into a new FighterProfile only to get a customisation to
		/// display.
		/// </summary>
		private void RefreshFighter(Team team, Action callback)
		{
			var profile = new FighterProfile(team.HeadCoach);
			EquipFighter(profile.Customisation, callback);
		}

		#endregion

		#region UI Control functions

		public void ToggleSpinner(bool state)
		{
			m_TeamPanel.ToggleLoader(state);
		}

		public void ToggleMessage(string message)
		{
			m_TeamPanel.ToggleMessage(message);
		}

		#endregion
	}
}

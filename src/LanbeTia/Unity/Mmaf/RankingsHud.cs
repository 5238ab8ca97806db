using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Rankings screen that owns the four rankings panels and routes their events to panel jumps,
	/// the versus lobby or the login menu.
	/// </summary>
	public class RankingsHud : PanelController
	{
		protected override bool AllowNetworkIcon
		{
			get { return true; }
		}

		private TournamentOverviewPanel m_TournamentOverviewPanel;
		private ProvingGroundsPanel m_ProvingGroundsPanel;
		private LeaderboardPanel m_LeaderboardPanel;
		private LeaguesPanel m_LeaguesPanel;
		private List<Tournament> m_Tournaments;

		protected override void Awake()
		{
			base.Awake();

			// Load panels
			m_LeaguesPanel = GetPanelAtIndexAs<LeaguesPanel>(0);
			// Panel order here must match the child order the base controller loaded; a mismatch
			// yields the wrong type or a null at these indices.
			m_LeaderboardPanel = GetPanelAtIndexAs<LeaderboardPanel>(1);
			m_ProvingGroundsPanel = GetPanelAtIndexAs<ProvingGroundsPanel>(2);
			m_TournamentOverviewPanel = GetPanelAtIndexAs<TournamentOverviewPanel>(3);

			// Hook up initial panel
			m_LeaguesPanel.TournamentSelected += OnTournamentSelected;
			m_LeaguesPanel.LeagueSelected += OnLeagueSelected;
			m_LeaguesPanel.FriendSelected += OnShowFriendsPanel;
			m_LeaderboardPanel.ShowLeaguesPanel += OnShowLeaguesPanel;
			m_LeaderboardPanel.TournamentFight += OnTournamentFight;
			m_LeaderboardPanel.LobbyFight += OnLobbyFight;
			m_ProvingGroundsPanel.LobbyFight += OnLobbyFight;
			m_TournamentOverviewPanel.ShowLeaderboard += OnShowTournamentLeaderboard;
			m_TournamentOverviewPanel.LeaveTournament += OnLeaveTournament;

			m_Tournaments = new List<Tournament>();
			// The proving grounds panel is left out, so it never receives the shared tournament
			// list.
			List<RankingsPanel> panels = new List<RankingsPanel>()
			{
				m_LeaguesPanel,
				m_LeaderboardPanel,
				m_TournamentOverviewPanel
			};

			// All three panels get the same list instance, so a refresh by any one of them is seen
			// by the others without copying.
			panels.ForEach(r => r.SetTournaments(m_Tournaments));

			// Proving players open on the proving grounds panel instead of the default first
			// panel.
			if (GameState.User.Leaderboard.IsProving) { m_PanelIndex = m_Panels.IndexOf(m_ProvingGroundsPanel); }
		}

		public override void BeginHud()
		{
			base.BeginHud();

			// The shared 3D environment is hidden once this screen is showing and turned back on
			// in ToScreen when leaving.
			BeginScreen(true, () =>
			{
				MonoSingleton<SceneController>.Instance.Environment.SetActive(false);
			});
		}

		protected override void GoToPrevious()
		{
			// If on the proving ground,
			if (m_CurrentPanel == m_ProvingGroundsPanel) { LeaveScreen(); }

			// If not on the leagues,
			else if (m_CurrentPanel != m_LeaguesPanel) { JumpToPanel(m_LeaguesPanel); }

			// If we're on the tournament overview,
			else if (m_CurrentPanel == m_TournamentOverviewPanel) { OnShowTournamentLeaderboard(); }

			// If nothing found,
			else { LeaveScreen(); }
		}

		protected override void Update()
		{
			base.Update();

			if (Input.GetKeyDown(KeyCode.Space))
			{
                // Reads the first entry without a count check, so it throws while the shared list
                // is still empty.
                m_Tournaments[0].Test();
			}
		}

		protected override void LeaveScreen()
		{
			ToScreen<GymHud>(true, TransitionDirection.Forward);
		}

		protected override void ToScreen(string screen, string camera, TransitionDirection direction)
		{
			base.ToScreen(screen, camera, direction);

			MonoSingleton<SceneController>.Instance.Environment.SetActive(true);
		}

		#region PRIVATE METHODS
		/// <summary>
		/// Either argument may be null; only the tournament is passed on to the lobby, leagueId is
		/// accepted but not forwarded.
		/// </summary>
		private void JoinLobby(Tournament tournament = null, string leagueId = null)
		{
			// If logged in,
			if (GameState.User.Network.LoggedIn)
			{
				// Double check network connection by checking login,
				GameState.User.Network.IsLoggedIn((success) =>
				{
					// If successful
					if (success)
					{
						// Join the versus lobby
						LobbyVersusHud.SpawnLobby(() =>
						{
							// The screen change waits until the lobby has spawned, so the versus
							// screen never opens without one.
							ToScreen<LobbyVersusHud>(false, TransitionDirection.Forward);
						}, tournament);
					}

					// Otherwise, log the user out and go to login
					else
					{
						// A failed recheck means the cached login flag was stale, so it is cleared
						// before asking the user to log in again.
						GameState.User.Network.Logout();
						OnSideMenu(SideMenuBtn.Login);
					}
				});
			}

			// If not logged in, open login menu
			else { OnSideMenu(SideMenuBtn.Login); }
		}

		private void OnTournamentSelected()
		{
            // If a tournament can be opened,
            Tournament tournament = m_Tournaments[0];
            // Assumes at least one tournament has been loaded; m_Tournaments[0] throws on an empty
            // list.
            bool isViewable = GameState.User.Tournaments.IsViewable(tournament);

            // If viewable,
            if (isViewable)
            {
                // Go to the tournament page, which will args attempt to join the tournament
                m_LeaderboardPanel.SetType(LeaderboardType.Tournament);
                JumpToPanel(m_LeaderboardPanel);
            }

            // Not viewable, so show what it can offer
            else { OnShowTournamentPanel(); }
		}

		private void OnLeagueSelected()
		{
			// If on the proving grounds,
			if (GameState.User.Leaderboard.IsProving) { JumpToPanel(m_ProvingGroundsPanel); }

			// Otherwise,
			else
			{
				// Load the Leagues' leaderboard
				m_LeaderboardPanel.SetType(LeaderboardType.Leagues);
				JumpToPanel(m_LeaderboardPanel);
			}
		}

		private void OnShowTournamentPanel()
		{
			// Load the tournaments panel
			JumpToPanel(m_TournamentOverviewPanel);
		}

		private void OnShowLeaguesPanel()
		{
			// Load the leagues panel
			JumpToPanel(m_LeaguesPanel);
		}

		private void OnShowFriendsPanel()
		{
			// Load the friend's leaderboard
			m_LeaderboardPanel.SetType(LeaderboardType.Friends);
			JumpToPanel(m_LeaderboardPanel);
		}

		private void OnLeaveTournament()
		{
			// Go to the leagues panel
			m_LeaderboardPanel.SetType(LeaderboardType.Leagues);
			JumpToPanel(m_LeaguesPanel);
		}

		private void OnShowTournamentLeaderboard()
		{
			// Load the tournament's leaderboard
			m_LeaderboardPanel.SetType(LeaderboardType.Tournament);
			JumpToPanel(m_LeaderboardPanel);
		}

		private void OnFriendPressed(LeaderboardUser user)
		{
			// Create dialog
			var dialog = CanvasSingleton<Dialogger>.Instance.Info();

			// Configure dialog text
			dialog.SetText("rankings-fight-get-user");
			dialog.ToggleBtnPrimary(false);

			// Hook up events
			dialog.Closing += () => { dialog = null; };
		}

		private void OnTournamentFight()
		{
            // Get theprised tournament & arg send to fight menu
            Tournament tournament = m_Tournaments[0];
            // The arena is set before joining so the lobby and fight use this tournament's
            // stadium.
            Singleton<CombatInfo>.Instance.ArenaType = tournament.GetArena();
            JoinLobby(tournament);
		}

		private void OnLobbyFight()
		{
			// Get the prised leagueId,
			string leagueId = GameState.User.Leaderboard.LeagueId;

			// And join lobby
			JoinLobby(null, leagueId);
		}
		#endregion
	}
}

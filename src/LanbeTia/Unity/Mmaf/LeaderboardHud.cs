using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class LeaderboardHud : HudController
	{
		#region Constants

		private const string TopFightersTab = "top";
		private const string MyTeamTab = "team";
		private const string TeamsTab = "teams";
		private const string EliteTab = "elite";

		#endregion

		#region Properties

		protected override List<string> FighterNames
		{
			get { return new List<string> {"Man"}; }
		}

		#endregion

		#region Fields

		// Component
		private LeaderboardFighterPanel m_FighterPanel;
		private LeaderboardTeamPanel m_TeamPanel;

		private TabPanel m_TabPanel;

		// Screen Data
		private bool m_Closing;

		#endregion

		#region Setup/Teardown

		protected override void Awake()
		{
			base.Awake();
			m_FighterPanel = GetComponentInChildren<LeaderboardFighterPanel>();
			m_FighterPanel.EquipFighter += RefreshFighter;
			m_FighterPanel.FightFighter += OnFight;

			m_TeamPanel = GetComponentInChildren<LeaderboardTeamPanel>();
			m_TeamPanel.EquipFighter += RefreshFighter;

			m_TabPanel = GetComponentInChildren<TabPanel>();
			m_TabPanel.Selected += OnTabSelected;

			m_Closing = false;
		}

		protected override void Start()
		{
			base.Start();

			// Toggle off NPCs during this
			SceneController.Instance.Environment.ToggleAllPlebs(false);

			// Show the tutorial
			BeginScreen(callback: ()=> PrefabSingleton<Dialogger>.Instance.TutorialStandalone(TutorialArea.Rankings));
		}

		#endregion

		#region Logic

		/// <summary>
		/// The tab list is rebuilt and the first tab selected every time the screen begins, which
		/// also starts the top fighters fetch.
		/// </summary>
		protected override void BeginScreen(bool enableInput = true, Action callback = null)
		{   
			// We overwrite the parent's logic as we do not want a Top Fighters fetch to override the
			// Current users fighter
			base.BeginScreen(enableInput, callback);

            var direction = TransitionDirection.Forward;
            var tabs = GetTabs();
            
            // Setup Tabs
            m_TabPanel.Populate(tabs, direction);
            m_TabPanel.SetSelected(tabs[0].Id);

            // Prime Data
            OnTabTopFighters(direction);
		}

		public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
		{
			// We need to do custom transitions as we have different panel that we want to go in and out at
			// different times in the animation
			var task = new Task(4, callback);
			base.Transition(type, direction, task.Increment);

			if (direction != TransitionDirection.Forward)
			{
				m_FighterPanel.Transition(type, direction, task.Increment);
				m_TeamPanel.Transition(type, direction, task.Increment);
				m_TabPanel.Transition(type, direction, task.Increment);
			}

			// When entering the screen we only want to allow the base HUD to setup the screen
			// we do not want the data panel panels to animate in at the same time
			if (direction == TransitionDirection.Forward)
			{
				task.Increment();
				task.Increment();
                task.Increment();
			}
		}

		protected override void LeaveScreen()
		{
			// Mark that we are now closing down, this prevents a data result causing us to display
			// stuff after we have left
			m_Closing = true;

			// Toggle on NPCs during this, if we are going back to gym
			SceneController.Instance.Environment.ToggleAllPlebs(true);

			this.ToScreen<GymHud>(true, TransitionDirection.Backward);
		}

		private void RefreshFighter(CustomiseState state, Action callback)
		{		
			m_FighterController.SetEquipment(state, callback);
		}

		private void SwitchPanels(HudPanel current, HudPanel old)
		{
			old.Toggle(false);
			current.Toggle(true);
		}

		#endregion

		#region UI Event Handlers
		public void OnBtnMe(Interaction eventData)
		{
			// Check which panel is open
			if (m_FighterPanel.isActiveAndEnabled)
				m_FighterPanel.ScrollToMe(() => ButtonManager.Instance.ToggleInput(true));
            else if (m_TeamPanel.isActiveAndEnabled)
				m_TeamPanel.ScrollToMe(() => ButtonManager.Instance.ToggleInput(true));
		}

		private void OnTabTopFighters(TransitionDirection direction)
		{
			// Switch the panels
			SwitchPanels(m_FighterPanel, m_TeamPanel);

			// Start by retrieving the top fighters and their record
			m_FighterPanel.SetAsLoading(() => Kimura.Instance.GetTopFighters(HandleFightersRetrieved,
				() =>
				{
					m_FighterPanel.ToggleSpinner(false);
					m_FighterPanel.ToggleMessage(Kimura.Message);
					ButtonManager.Instance.ToggleInput(true);
				}));
		}

		private void HandleFightersRetrieved(JsonObject json)
		{
			// The response can arrive after this object has been destroyed; Unity's overloaded
			// comparison makes a destroyed component equal null.
			if (this != null)
			{
				if (json != null)
				{
					var fighters = new List<RankedFighter>();
					for (int i = 0; i < json.Count; i++)
					{
						// Extract all the fighter records
						int pvpPoints = 0;
						// A missing points field counts as zero; entries without both ids are
						// dropped.
						if (json[i].Contains("pvpPoints"))
							pvpPoints = json[i]["pvpPoints"].Int;

						if (json[i].Contains("userId") && json[i].Contains("fighterId"))
						{
							string userId = json[i]["userId"].String;
							string fighterId = json[i]["fighterId"].String;

							var fighter = new RankedFighter(userId, fighterId, pvpPoints);
							fighters.Add(fighter);
						}
					}

					// Order the data before sending
					fighters.Sort((x, y) => y.Points.CompareTo(x.Points));

					FightersRetrieved(fighters, TransitionDirection.Forward);
				}
				else
				{
					m_FighterPanel.ToggleSpinner(false);
					m_FighterPanel.ToggleMessage(Kimura.Message);
					ButtonManager.Instance.ToggleInput(true);
				}
			}
		}

		private void FightersRetrieved(List<RankedFighter> fighters, TransitionDirection direction)
		{
			if (fighters.Count > 0)
			{
				// Task is to handle all the requests for combat records for each fighter
				// this is because we may receive + deal with the responses in a different
				// order to what we requested them in
				var task = new Task(fighters.Count, () =>
					{
						// Clean out any error responses
						for (int i = 0; i < fighters.Count; i++)
						{
							if (fighters[i].Profile == null)
							{
								fighters.RemoveAt(i);
								i--;
							}
						}

						// Sanity check to ensure that we have not switched scene since the request was placed
						if (this != null && !m_Closing)
						{
							m_FighterPanel.Initialise(fighters);
							m_FighterPanel.Show(direction, () =>
							{
								m_FighterPanel.SnapToMe();
								ButtonManager.Instance.ToggleInput(true);
							});
						}
					});

				for (int i = 0; i < fighters.Count; i++)
				{
					// A fresh copy of the index per loop pass, so each callback writes to its own
					// fighter.
					int index = i;
					Kimura.Instance.GetLeaderboardFighter(
						userId: fighters[index].UserId,
						fighterId: fighters[index].FighterId,
						success: (data) =>
						{
							fighters[index].Username = data["user"]["username"].String;
							fighters[index].IsOnline = data["user"]["online"].Boolean;

							// it can fail here if the user has been deleted
							FighterProfile profile = new FighterProfile();
							// A deleted user has no matching entry under "fighters"; that fighter
							// gets a null profile and is removed once all replies are in.
							if (data.Contains("fighters") && data["fighters"].Count > 0 && data["fighters"][0].Contains(fighters[index].Id))
							{
								try
								{
									profile.Deserialise(data["fighters"][0][fighters[index].Id]);
									fighters[index].Profile = profile;
								}
								catch (Exception e)
								{
									Exception ourException = new Exception("Fighter not found : " + fighters[index].Id, e);
									Debug.LogException(ourException);
									fighters[index].Profile = null;
								}

								// Every branch increments exactly once, otherwise the task never
								// completes and the panel never shows.
								task.Increment();
							}
							else
							{
								fighters[index].Profile = null;
								task.Increment();
							}
						},

						failure: (data) =>
						{
							fighters[index].Profile = null;
							task.Increment();
						});
				}
			}
			else
			{
				// An empty list sends no requests, so the message is shown directly and input is
				// restored here.
				m_FighterPanel.ToggleSpinner(false);
				m_FighterPanel.ToggleMessage("No fighters currently on this leaderboard.");
				ButtonManager.Instance.ToggleInput(true);
			}
		}

		private void OnTabMyTeam(TransitionDirection direction)
		{
			// Switch the panels
			SwitchPanels(m_FighterPanel, m_TeamPanel);

			// Start by retrieving the fighters of the player's team and their record
			m_FighterPanel.SetAsLoading(() => Kimura.Instance.GetTeamsFighters(HandleFightersRetrieved, 
				() =>
				{
					m_FighterPanel.ToggleSpinner(false);
					m_FighterPanel.ToggleMessage(Kimura.Message);
					ButtonManager.Instance.ToggleInput(true);				
				}));
		}

		private void OnTabTeams(TransitionDirection direction)
		{
			// Switch the panels
			SwitchPanels(m_TeamPanel, m_FighterPanel);

			// Retrieve the leaderboard for the teams
			m_TeamPanel.SetAsLoading(() => Kimura.Instance.GetTeamBoard(HandleTeamData,
				() =>
				{
					m_TeamPanel.ToggleSpinner(false);
					m_TeamPanel.ToggleMessage(Kimura.Message);
					ButtonManager.Instance.ToggleInput(true);
				}));
		}

		private void HandleTeamData(JsonObject json)
		{
			if (json != null)
			{
				// Fill the list out with each team
				var teams = Singleton<Data>.Instance.Teams.AllTeams;
				var list = new List<RankedTeam>();
				for (int i = 0; i < teams.Count; i++)
				{
					var rankedTeam = new RankedTeam(teams[i]);
					list.Add(rankedTeam);
				}

				// Update the list from the leaderboard
				for (int i = 0; i < json.Count; i++)
				{
					string teamId = json[i]["teamId"].String;
					int points = json[i]["points"].Int;

					// Leaderboard ids with no matching known team are ignored.
					var team = list.FindById(teamId);
					if (team != null)
						team.Points = points;
				}

				// Sort and number
				list.Sort((x, y) => y.Points.CompareTo(x.Points));
				// Ranks start at 1 after sorting; teams with equal points get different
				// consecutive ranks.
				for (int i = 0; i < list.Count; i++)
				{
					list[i].Rank = i + 1;
				}

				// Populate the panel after receiving a response
				if (!m_Closing)
				{
					m_TeamPanel.Initialise(list);
					m_TeamPanel.Show(TransitionDirection.Forward, () => ButtonManager.Instance.ToggleInput(true));
					m_TeamPanel.SnapToMe();
				}
			}
			else
			{
				m_TeamPanel.ToggleSpinner(false);
				m_TeamPanel.ToggleMessage(Kimura.Message);
				ButtonManager.Instance.ToggleInput(true);
			}
		}

		private void OnTabElite(TransitionDirection direction)
		{
		}

		private void OnTabSelected(TabTile tile)
		{
			// Only execute when we are changing tabs
			if (m_TabPanel.SelectedId != tile.Id)
			{
				// Execute the logic and record
				var action = GetTabHandler(tile.Id);
				// The handler is null for unknown ids, which is why AttemptInvoke is used.
				action.AttemptInvoke(TransitionDirection.None);
				m_TabPanel.SetSelected(tile.Id);
			}
		}

		private Action<TransitionDirection> GetTabHandler(string id)
		{
			switch (id)
			{
				case TopFightersTab: return OnTabTopFighters;
				case MyTeamTab: return OnTabMyTeam;
				case TeamsTab: return OnTabTeams;
				case EliteTab: return OnTabElite;
				default: return null;
			}
		}

		private void OnFight(RankedFighter fighter)
		{
			// Set the opponent in the combat info
			CombatInfo.Instance.Opponent = fighter.Profile;
			CombatInfo.Instance.StartOfflinePvEGame();

			// The arena change waits for both the HUD exit transition and the camera path.
			var task = new Task(2, () => 
				{
					// Randomise the arena
					var sizes = Utilities.GetValues<ArenaType>();
					// None is not a real arena, so it is taken out of the random choice.
					sizes.Remove(ArenaType.None);
					ArenaType size = sizes.GetRandom();
					PrefabSingleton<AmbianceManager>.Instance.SetArenaSize(size);

					ToEnvironment(Environments.Arena.SceneName(size), TransitionDirection.None, () => 
						ToScreen<CombatOverviewHud>(true, TransitionDirection.Forward));
				});
			Transition(TransitionType.Exit, TransitionDirection.Forward, task.Increment);

			// Camera Slerp to the Arena
			var path = SceneController.Instance.GetPathTo("Arena");
			CameraMan.Instance.PlayPath(path, callback: task.Increment);
		}

		#endregion

		#region Data

		private static List<GameData> GetTabs()
		{
			return new List<GameData>(new[]
			{
				TabFactory.Leaderboard(TopFightersTab),
				TabFactory.Leaderboard(MyTeamTab),
				TabFactory.Leaderboard(TeamsTab),
			});
		}

		#endregion
	}
}

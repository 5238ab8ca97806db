/*
 * Debug OnGUI tool for walking through leagues and tournaments: pick an unlocked league to join
 * it, pick an available tournament from its map, view its details, then enter or continue it and
 * play through the bracket grid. The screen shown depends only on whether a current league and a
 * current tournament are set, and the Back buttons clear them again. Tournament setup, wildcards
 * and round advancement go through the TournamentInfo singleton, while the fighter's league
 * progress lives in GameState.Fighter.Leagues.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class LeagueTestManager : MonoBehaviour 
{
	// Privates
	private League m_CurrentLeague;
	private bool m_DrawMap;
	/// <summary>
	/// Tournament whose details panel is open on the map; setting it to null closes the panel.
	/// </summary>
	private Tournament m_ViewTournament;
	/// <summary>
	/// Set once a tournament is entered or continued, which switches the view to the grid.
	/// </summary>
	private Tournament m_CurrentTournament;
	private TournamentInfo m_Info;

	// New
	private void Awake()
	{
		m_DrawMap = true;
		m_Info = Singleton<TournamentInfo>.Instance;
	}

	private void OnGUI()
	{
		if(m_CurrentLeague == null)
		{
			// Select
			DrawLeagueList();
		}
		else if(m_CurrentTournament == null)
		{
			// Tourney
			DrawLeague();

			// The map is hidden while a details panel is open, and the panel draws the selected
			// tournament's own button instead.
			if(m_DrawMap && m_ViewTournament == null)
			{
				DrawMap();
			}
			else if(m_ViewTournament != null)
			{
				DrawTournamentPanel();
			}
		}
		else
		{
			//Enter Tourney
			DrawGrid();
		}
	}

	private void DrawLeagueList() 
	{
		GUILayoutOption width = GUILayout.Width(150f);
		GUILayout.BeginVertical();

		GUILayout.Box(("League List"));

		GUILayout.BeginHorizontal();
		GUILayout.Box("ID", width);
		GUILayout.Box("Name", width);
		GUILayout.Box("Cooldown", width);
		GUILayout.Box("Availability", width);
		GUILayout.Box("Brand", width);
		GUILayout.Box("Tournaments", width);
		GUILayout.EndHorizontal();

		List<League> leagues = Singleton<Data>.Instance.Leagues.Leagues;

		for(int i = 0; i < leagues.Count; ++i)
		{
			GUILayout.BeginHorizontal();

			// Only unlocked leagues get a clickable Id, and clicking one also joins that league
			// for the fighter.
			if(leagues[i].IsUnlocked())
			{
				if(GUILayout.Button(leagues[i].Id, width))
				{
					m_CurrentLeague = leagues[i];
					GameState.Fighter.Leagues.JoinLeague(m_CurrentLeague);
				}
			}
			else
			{
				GUILayout.Box(leagues[i].Id, width);
			}

			GUILayout.Box(leagues[i].Name, width);
			GUILayout.Box(leagues[i].Cooldown.ToString(), width);
			GUILayout.Box(leagues[i].Availability.ToString(), width);
			GUILayout.Box(leagues[i].Brand.ToString(), width);
			GUILayout.Box(leagues[i].Tournaments.Count.ToString(), width);
			

			GUILayout.EndHorizontal();
		}

		GUILayout.EndVertical();
	}

	private void DrawLeague()
	{
		GUILayout.BeginVertical();

		GUILayout.BeginHorizontal();
		GUILayout.Box("League - " + m_CurrentLeague.Id);
		if(GUILayout.Button("Back"))
		{
			m_CurrentLeague = null;
			m_ViewTournament = null;
		}

		if(GUILayout.Button("Map - " + m_DrawMap, GUILayout.Width(100f)))
		{
			m_DrawMap = !m_DrawMap;
		}
		GUILayout.EndHorizontal();

		GUILayout.EndVertical();
	}

	private void DrawMap()
	{
		if(m_CurrentLeague != null)
		{
			List<Tournament> tournaments = m_CurrentLeague.Tournaments;

			for(int i = 0; i < tournaments.Count; ++i)
			{
				//Unlocked and not in cool down
				if(tournaments[i].IsUnlocked() && GameState.Fighter.Leagues.GetCooldown(tournaments[i].Id) == null)
				{
					// A null result from GetCooldown marks the tournament as available. Each
					// tournament sits in a 50 by 50 square at its MapPosition, so tournaments with
					// close positions overlap on screen.
					if(GUI.Button(new Rect(tournaments[i].MapPosition.x, tournaments[i].MapPosition.y, 50f, 50f), tournaments[i].Id))
					{
						m_ViewTournament = tournaments[i];
					}
				}
				else
				{
					GUI.Box(new Rect(tournaments[i].MapPosition.x, tournaments[i].MapPosition.y, 50f, 50f), tournaments[i].Id);
				}
			}
		}
	}

	private void DrawTournamentPanel()
	{
		// The panel is 200 by 300 and opens just to the right of the 50 wide map button.
		GUILayout.BeginArea(new Rect(m_ViewTournament.MapPosition.x + 50f, m_ViewTournament.MapPosition.y, 200f, 300f));

		DrawPair ("Name", m_ViewTournament.Name);
		DrawPair ("Summary", m_ViewTournament.Summary);
		DrawPair ("Size", m_ViewTournament.Size.ToString());
		DrawPair ("Brand", m_ViewTournament.Brand.ToString());
		DrawPair ("Entry Time", m_ViewTournament.EntryTime.ToString());
		DrawPair ("Reward", m_ViewTournament.Rewards.ToString());
		DrawPair ("Cost", m_ViewTournament.Cost.Price.ToString());

		// Continue is offered only when the fighter's current tournament has the same Id, and it
		// goes through CreateOldTournament; otherwise Enter builds a new tournament from the one
		// being viewed.
		if(GameState.Fighter.Leagues.Tournament != null && GameState.Fighter.Leagues.Tournament.Id == m_ViewTournament.Id)
		{
			if(GUILayout.Button("Continue"))
			{
				m_CurrentTournament = m_ViewTournament;
				m_Info.CreateOldTournament();
			}
		}
		else
		{
			if(GUILayout.Button("Enter"))
			{
				m_CurrentTournament = m_ViewTournament;
				m_Info.CreateNewTournament(m_CurrentTournament);
			}
		}

		GUILayout.EndArea();

		// Drawn after the panel, this button at the tournament's map spot closes the panel when
		// clicked again.
		if(GUI.Button(new Rect(m_ViewTournament.MapPosition.x, m_ViewTournament.MapPosition.y, 50f, 50f), m_ViewTournament.Id))
		{
			m_ViewTournament = null;
		}
	}

	private void DrawGrid()
	{
		GUILayout.BeginHorizontal();
		GUILayout.Box("Grid");
		if(GUILayout.Button("Back"))
		{
			m_ViewTournament = null;
			m_CurrentTournament = null;

			// A finished tournament is cleared from the fighter on leaving, so the next visit
			// shows Enter rather than Continue.
			if(GameState.Fighter.Leagues.Tournament.HasFinished)
			{
				GameState.Fighter.Leagues.ClearTournament();
			}

			// Ending the horizontal group before returning keeps GUILayout's Begin and End calls
			// paired for this frame.
			GUILayout.EndHorizontal();
			return;
		}

		if(m_Info.HasWildCards)
		{
			if(GUILayout.Button("WildCard - " + GameState.Fighter.Leagues.Tournament.WildCardsLeft))
			{
				m_Info.UseWildCard(GameState.Fighter);
			}
		}
		else
		{
			GUILayout.Box("WildCard - " + GameState.Fighter.Leagues.Tournament.WildCardsLeft);
		}
		GUILayout.EndHorizontal();

		GUILayoutOption width = GUILayout.Width(200f);
		List<TournamentRound> rounds = m_Info.Rounds;

		GUILayout.BeginHorizontal();
		// Each round becomes a 200 wide column listing its groups' contenders, with 20 pixels of
		// space between groups.
		for(int i = 0; i < rounds.Count; ++i)
		{
			GUILayout.BeginVertical();

			GUILayout.Box("Round " + (i + 1), width);
			GUILayout.Space(20f);

			for(int j = 0; j < rounds[i].Groups.Count; ++j)
			{
				for(int k = 0; k < rounds[i].Groups[j].Contenders.Count; ++k)
				{
					if(!m_Info.State.HasFinished)
					{
						// In the current round of an unfinished tournament, only the group
						// containing the fighter gets buttons, and clicking a contender passes it
						// to AdvanceRound.
						if(i == GameState.Fighter.Leagues.Tournament.CurrentIndex)
						{
							if(rounds[i].Groups[j].Contenders.Contains(GameState.Fighter))
							{
								if(GUILayout.Button(rounds[i].Groups[j].Contenders[k].Name))
								{
									m_Info.AdvanceRound(rounds[i].Groups[j].Contenders[k]);
								}
							}
							else
							{
								GUILayout.Box(rounds[i].Groups[j].Contenders[k].Name);
							}

						}
						else
						{
							// Outside the current round, each group's winner is boxed and the
							// other contenders are plain labels.
							if(rounds[i].Groups[j].Contenders[k] == rounds[i].Groups[j].Winner)
							{
								GUILayout.Box(rounds[i].Groups[j].Contenders[k].Name);
							}
							else
							{
								GUILayout.Label(rounds[i].Groups[j].Contenders[k].Name);
							}
						}
					}
					else
					{
						if(rounds[i].Groups[j].Contenders[k] == rounds[i].Groups[j].Winner)
						{
							GUILayout.Box(rounds[i].Groups[j].Contenders[k].Name);
						}
						else
						{
							GUILayout.Label(rounds[i].Groups[j].Contenders[k].Name);
						}
					}
				}

				GUILayout.Space(20f);
			}
			GUILayout.EndVertical();
		}
		GUILayout.EndHorizontal();


	}

	/// <summary>
	/// Lays out a 100 wide title box followed by its value as a label on a single row.
	/// </summary>
	private void DrawPair (string title, string value)
	{
		GUILayoutOption width = GUILayout.Width(100f);
		GUILayout.BeginHorizontal();
		GUILayout.Box(title, width);
		GUILayout.Label(value);
		GUILayout.EndHorizontal();
	}
}

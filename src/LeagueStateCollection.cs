/*
 * Tracks the fighter's leagues: joined league states, the single active tournament, cooldown and
 * timed-league lists, and the ids of leagues ever completed. Callers join a league, set a
 * tournament, record results through CompleteTournament, then complete and claim the league, which
 * removes its state and its cooldowns. Nearly every mutator ends in Save, which writes to the
 * cache only when this object is GameState.Fighter.Leagues. Lookups by id go through FindById on
 * the lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;

public class LeagueStateCollection : ISerialisable, IDeserialisable
{
	/// <summary>
	/// ClearTournament calls Save, but while this object is being built it is not yet the fighter's
	/// Leagues, so nothing is written.
	/// </summary>
	public LeagueStateCollection()
	{
		Leagues = new List<LeagueState>();
		Cooldowns = new List<Cooldown>();
		TimedLeagues = new List<Cooldown>();
		CompletedLeagues = new List<string>();
		ClearTournament();
	}

	public List<string> CompletedLeagues { get; private set; }
	public List<LeagueState> Leagues { get; private set; }
	public TournamentState Tournament { get; private set; }
	public List<Cooldown> Cooldowns { get; private set; }
	public List<Cooldown> TimedLeagues { get; private set; }

	#region League and Tournament State Handling

	/// <summary>
	/// A tournament with the same id keeps its existing state, rounds included. A different id
	/// replaces the state and drops the timed entry of the league that owns the tournament, so Data
	/// must return a league for that id. A new TournamentState has an empty Id, so the first call
	/// always initialises unless the tournament id is empty too.
	/// </summary>
	public void SetTournament(Tournament tournament)
	{
		if(Tournament == null)
		{
			Tournament = new TournamentState();
		}
		
		if(Tournament.Id != tournament.Id)
		{
			Tournament = new TournamentState ();
			Tournament.Initialise (tournament);
			
			League currentLeague = Data.Instance.Leagues.GetLeagueByTournament(tournament.Id);
			RemoveTimed(currentLeague.Id);
		}

		Save();
	}

	/// <summary>
	/// Joining a league that is already joined does nothing and does not save.
	/// </summary>
	public void JoinLeague(League league)
	{
		LeagueState current = GetLeague(league.Id);
		if(current == null)
		{
			LeagueState state = new LeagueState();
			state.SetLeague(league);

			Leagues.Add(state);

			Save();
		}
	}

	/// <summary>
	/// Cooldowns keyed by the league's completed tournament ids are removed first, then the league
	/// state. The active tournament is cleared whichever league it belongs to.
	/// </summary>
	public void ClearLeague(League league)
	{
		LeagueState leagueState = GetLeague(league.Id);
		if(leagueState != null)
		{
			for(int x = 0; x < leagueState.CompletedTournaments.Count; x++)
			{
				RemoveCooldown(leagueState.CompletedTournaments[x]);
			}
		
			Leagues.Remove(leagueState);

			ClearTournament();

			Save();
		}
	}

	public LeagueState GetLeague(string id)
	{
		return Leagues.FindById(id);
	}

	/// <summary>
	/// Searches every joined league, so the id counts as complete if any league recorded it.
	/// </summary>
	public bool IsTournamentComplete(string id)
	{
		for(int x = 0; x < Leagues.Count; x++)
		{
			if(Leagues[x].CompletedTournaments.Contains(id) == true)
			{
				return true;
			}
		}
	
		return false;
	}

	public void ClearTournament()
	{
		Tournament = null;
		Save();
	}

	public TournamentRound CurrentRound()
	{
		if(Tournament != null)
		{
			return Tournament.Current;
		}

		return null;
	}

	#endregion
	
	#region Timer Functions

	private void AddCooldown(Cooldown cd, Action<Cooldown> callback)
	{
	}

	private void AddCooldown(string id, double duration, CooldownType type, Action<Cooldown> callback)
	{
	}

	private void AddToTimerManager(Cooldown cd, Action<Cooldown> callback)
	{
	}

	/// <summary>
	/// Only logs and clears the active tournament; the duration is not stored.
	/// </summary>
	public void TournamentOverCD(string id, double duration)
	{
		Debug.Log("Adding Cooldown for " + id + " for " + duration + "\n");
		
		ClearTournament();
	}

	/// <summary>
	/// CompletedLeagues never holds the same id twice. The league must already be joined, because
	/// the result of GetLeague is used without a null check.
	/// </summary>
	public void CompleteLeague(League league)
	{
		if(CompletedLeagues.Contains(league.Id) == false)
		{
			CompletedLeagues.Add(league.Id);
		}

		LeagueState currentLeague = GetLeague(league.Id);
		currentLeague.Complete();

		Save();
	}


	public void ClearPendingLeagues(string id)
	{
		LeagueState currentLeague = GetLeague(id);
		currentLeague.ClearPending ();
		
		Save();
	}

	/// <summary>
	/// Claiming removes the league from Leagues together with its cooldowns and the active
	/// tournament, while CompletedLeagues keeps its id.
	/// </summary>
	public void ClaimLeague(string id)
	{
		LeagueState currentLeague = GetLeague (id);
		League league = Data.Instance.Leagues.GetLeague (id);

		OnLeagueComplete(league);

		currentLeague.Reset();

		Save();
	}

	public void ResetTournamentTimer(string id, double duration)
	{
	}
	
	/// <summary>
	/// Removes the cooldown for the tournament id, then resolves the tournament and its league from
	/// Data; both lookups must succeed.
	/// </summary>
	private void AllowTournament(Cooldown cd)
	{
		Debug.Log("Allowing tournament: " + cd.Id);
		RemoveCooldown(cd.Id);

		Tournament tournament = Data.Instance.Leagues.GetTournament(cd.Id);
		League league = Data.Instance.Leagues.GetLeagueByTournament(tournament.Id);

		Cooldown leagueTimer = GetCooldown(league.Id);

		Save();
	}
		
	public Cooldown GetCooldown(string id)
	{
		return Cooldowns.FindById(id);
	}

	/// <summary>
	/// Removes the entry from the list and from the TimerManager singleton, and saves only when an
	/// entry existed.
	/// </summary>
	public void RemoveCooldown(string id)
	{
		Cooldown delete = GetCooldown(id);
		if(delete != null)
		{
			Cooldowns.Remove(delete);
			MonoSingleton<TimerManager>.Instance.Remove(id);
			Save();
		}
	}

	public void AddTimedLeague(League league)
	{
	}

	public void OnLeagueComplete(League league)
	{
		Debug.Log("League finished");
		
		ClearLeague(league);
		
		Save();
	}

	public void OnLeagueOutOfTime(Cooldown cd)
	{
		Debug.Log ("League out of time");

		RemoveTimed(cd.Id);
		
		Save();
	}

	private void AllowLeague(Cooldown cd)
	{
		Debug.Log ("Enable League");
		RemoveCooldown(cd.Id);
		Save();
	}

	public Cooldown GetTimedLeagues(string id)
	{
		return TimedLeagues.FindById(id);
	}

	/// <summary>
	/// Also removes a cooldown with the same id, which saves through RemoveCooldown when one is
	/// found.
	/// </summary>
	public void RemoveTimed(string id)
	{
		Cooldown removeThis = GetTimedLeagues(id);
		if(removeThis != null)
		{
			TimedLeagues.Remove(removeThis);
			RemoveCooldown(id);
			MonoSingleton<TimerManager>.Instance.Remove(removeThis.Id);
		}
	}

	/// <summary>
	/// Adds the fighter to every round without saving.
	/// </summary>
	public void AddPlayerTournament(FighterProfile fighter) 
	{
		if(Tournament != null)
		{
			Tournament.AddPlayer(fighter);
		}
	}

	public void SetRounds(List<TournamentRound> rounds)
	{	
		if(Tournament != null)
		{
			Tournament.SetRounds(rounds);
			Save();
		}
	}

	#endregion

	#region Serialisation

	public void Save()
	{
		if (GameState.Fighter != null && GameState.Fighter.Leagues != null && GameState.Fighter.Leagues == this)
		{
			GameState.SaveToCache();
		}
	}

	public JsonObject Serialise()
	{
		Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

		dict.Add("leagues", Leagues.ToJson());
		if (Tournament != null)
		{
			dict.Add("tournament", Tournament.ToJson());
		}
		dict.Add("cooldown", Cooldowns.ToJson());
		dict.Add("timed", TimedLeagues.ToJson());
		dict.Add("comp-leagues", CompletedLeagues.ToJson());

		return dict.ToJson();
	}

	/// <summary>
	/// Cooldowns and TimedLeagues are not read back, so they keep their current contents.
	/// "comp-leagues" is optional.
	/// </summary>
	public void Deserialise(JsonObject json)
	{
		Leagues = json["leagues"].ToList<LeagueState>();
		if (json.Contains("tournament"))
		{
			Tournament = json["tournament"].To<TournamentState>();
		}
		else
		{
			ClearTournament();
		}

		if(json.Contains("comp-leagues"))
		{
			CompletedLeagues = json["comp-leagues"].ToListString();
		}
	}

	public void AddTimers()
	{
	}

	/// <summary>
	/// The league must be joined. Its pending position is stored only the first time this
	/// tournament is completed.
	/// </summary>
	public void CompleteTournament(string leagueId, string tournamentId, int pos)
	{
		LeagueState league = GetLeague(leagueId);
		league.AddCompleted(tournamentId, pos);
		Save();
	}
	#endregion
}

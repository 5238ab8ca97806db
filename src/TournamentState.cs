/*
 * Holds progress through one tournament: id, rounds, the index of the current round, wild cards
 * left, and the winners once it has finished. Initialise copies the id and the wild card count,
 * rounds arrive later through SetRounds, and IncreaseIndex moves play on. Serialise stores
 * everything except Winners and Cooldown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanbeTia.Unity.Json;

public class TournamentState : ISerialisable, IDeserialisable
{
	public TournamentState()
	{
		Id = string.Empty;
		Rounds = new List<TournamentRound>();
		CurrentIndex = 0;
		WildCardsLeft = 0;
	}

	public string Id { get; private set; }
	public List<TournamentRound> Rounds { get; private set; }
	public int CurrentIndex { get; private set; }
	public int WildCardsLeft { get; private set; }
	public bool HasFinished { get; private set; }
	public Tuple<FighterProfile, FighterProfile> Winners { get; private set; }
	public Cooldown Cooldown { get; private set; }

	/// <summary>
	/// Throws if Rounds is empty or CurrentIndex is past the end.
	/// </summary>
	public TournamentRound Current
	{
		get
		{
			return Rounds[CurrentIndex];
		}
	}

	/// <summary>
	/// True when exactly two rounds remain from the current index; with 4 rounds that is index 2.
	/// </summary>
	public bool OnFinalRound
	{
		get
		{
			return CurrentIndex + 2 == Rounds.Count;
		}
	}

	#region State

	public void Initialise(Tournament tournament)
	{
		Id = tournament.Id;
		WildCardsLeft = tournament.WildCards;
	}

	public void AddPlayer(FighterProfile fighter)
	{
		for(int x = 0; x < Rounds.Count; x++)
		{
			Rounds[x].AddPlayer(fighter);
		}
	}
	
	public void CreateTimer(double duration)
	{
	}

	public void AddTimer()
	{
	}

	/// <summary>
	/// Clearing through the fighter's leagues drops the collection's reference to this tournament.
	/// </summary>
	private void OnCooldownOver(Cooldown cd)
	{
		Debug.Log("Tournament Ran out Time\n");
		GameState.Fighter.Leagues.ClearTournament();
	}

	public void SetRounds(List<TournamentRound> rounds)
	{
		Rounds = rounds;
	}

	/// <summary>
	/// No lower bound is applied, so calling at zero takes the count below zero.
	/// </summary>
	public void UseWildCard()
	{
		WildCardsLeft--;
	}

	public void IncreaseIndex()
	{
		CurrentIndex++;
	}

	public void SetWinners(Tuple<FighterProfile, FighterProfile> winners)
	{
		Winners = winners;
		HasFinished = true;
	}

	#endregion

	#region Serialisation

	public JsonObject Serialise()
	{
		Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

		dict.Add("id", Id.ToJson());
		dict.Add("index", CurrentIndex.ToJson());
		dict.Add("wild-cards", WildCardsLeft.ToJson());
		dict.Add("finished", HasFinished.ToJson());
		dict.Add("rounds", Rounds.ToJson());

		return dict.ToJson();

	}

	/// <summary>
	/// Winners is not restored, so HasFinished can be true while Winners is null.
	/// </summary>
	public void Deserialise(JsonObject json)
	{
		Id = json["id"].String;
		CurrentIndex = json["index"].Int;
		WildCardsLeft = json["wild-cards"].Int;
		HasFinished = json["finished"].Boolean;
		Rounds = json["rounds"].ToList<TournamentRound>();
	}

	#endregion
}

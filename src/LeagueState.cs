/*
 * Records progress in one league: its id, the tournaments finished, positions waiting to be
 * handled, and whether the league is complete and claimed. The constructor's Reset gives empty
 * collections, so the Add methods work straight away, and Serialise and Deserialise round-trip
 * every field.
 */
using System;
using System.Collections.Generic;

using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;

public class LeagueState : ISerialisable, IDeserialisable, IGameData
{
	public LeagueState()
	{
		Reset();
	}

	public string Id { get; private set; }
	public List<string> CompletedTournaments { get; private set; }
	public Dictionary<string, int> Pending { get; private set; }
	public bool IsComplete { get; private set; }
	public bool IsClaimed { get; private set; }

	#region Set Info

	public void SetLeague(League league)
	{
		Id = league.Id;
	}

	/// <summary>
	/// CompletedTournaments accepts repeats, but Pending keeps only the first position recorded for
	/// a tournament id.
	/// </summary>
	public void AddCompleted(string id, int pos)
	{
		CompletedTournaments.Add(id);

		if(!Pending.ContainsKey(id))
		{
			Pending.Add(id, pos);
		}
	}

	public void ClearPending()
	{
		Pending = new Dictionary<string, int>();
	}

	/// <summary>
	/// Completing clears any earlier claim, so the reward can be claimed again.
	/// </summary>
	public void Complete()
	{
		IsComplete = true;
		IsClaimed = false;
	}

	public void Claim()
	{
		IsClaimed = true;
	}

	/// <summary>
	/// Id is left as it is, so the same league state can be played through again.
	/// </summary>
	public void Reset()
	{
		CompletedTournaments = new List<string>();
		ClearPending();
		IsComplete = false;
		IsClaimed = false;
	}

	#endregion

	#region Serialisation

	public JsonObject Serialise()
	{
		Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

		dict.Add("id", Id.ToJson());
		dict.Add("done", CompletedTournaments.ToJson());
		dict.Add("pending", Pending.ToJson());
		dict.Add("complete", IsComplete.ToJson());
		dict.Add("claimed", IsClaimed.ToJson());

		return dict.ToJson();
	}

	/// <summary>
	/// Data without a "pending" key gets an empty dictionary; the other keys are read
	/// unconditionally.
	/// </summary>
	public void Deserialise(JsonObject json)
	{
		Id = json["id"].String;
		CompletedTournaments = json["done"].ToListString();
		if(json.Contains("pending"))
		{
			Pending = json["pending"].ToStringIntDict();
		}
		else
		{
			ClearPending();
		}
		IsComplete = json["complete"].Boolean;
		IsClaimed = json["claimed"].Boolean;
	}

	#endregion
}

/*
 * Holds a team's rank and points on a leaderboard and converts them to and from JSON under the
 * keys "id", "points" and "rank". Deserialise turns the id back into a Team through the shared
 * Data teams, so that data must be set up first. Id reads through Team, so it needs Team to be
 * set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MMAF.Backend;
using LanbeTia.Unity.Json;

// ----------------------------------------------
// Ranked Team
// ----------------------------------------------
public class RankedTeam : ISerialisable, IDeserialisable, IGameData
{
	// Public Properties
	public string Id { get { return Team.Id; } }
	public Team Team { get; private set; }
	public int Rank { get; set; }
	public int Points { get; set; }

	// Constructor
	public RankedTeam() { }
	public RankedTeam(Team team)
	{
		Team = team;
		// Rank is left at its default of 0.
		Points = 0;
	}

	// ISerialisable Functions
	public JsonObject Serialise()
	{
		// Setup the dictionary
		Dictionary<string, JsonObject> data = new Dictionary<string, JsonObject>();
		data.Add("id", Team.Id.ToJson());
		data.Add("points", Points.ToJson());

		// Add the rank
		data.Add("rank", Rank.ToJson());

		// Return the data
		return data.ToJson();
	}
	public void Deserialise(JsonObject json)
	{
		// Fetch the team from data
		Team = Singleton<Data>.Instance.Teams.GetTeam(json["id"].String);
		Points = json["points"].Int;

		// Fetch the rank
		Rank = json["rank"].Int;
	}
}

/*
 * Holds a fighter's PvE and PvP point totals and an optional pending leaderboard reward, and saves
 * to the cache on each change while it is attached to GameState.Fighter. AddNewReward looks up a
 * zone by combined points and creates a reward only if none is pending; Complete and ClearReward
 * act on that reward. Serialise adds a hash, which Deserialise checks until a load has been
 * attempted, logging an error on a mismatch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanbeTia.Unity.Json;
using LanbeTia.Common;

using ExtensionsMethods = LanbeTia.Common.Extensions;

public class LeaderboardState : ISerialisable, IDeserialisable
{
	private const int LBVal = 4443412;

	/// <summary>
	/// Reward starts null, so ClearReward here neither clears nor saves anything.
	/// </summary>
	public LeaderboardState()
	{
		PvEPoints = 0;
		PvPPoints = 0;

		ClearReward();
	
	}

	public int PvEPoints { get; private set; }
	public int PvPPoints { get; private set; }
	public int AllPoints
	{
		get
		{
			return PvEPoints + PvPPoints;
		}
	}
	public LeaderboardRewardState Reward { get; private set; }

	public void AddPvEPoints(int amount)
	{
		PvEPoints += amount;
		Save();
	}

	/// <summary>
	/// Overwrites the PvE total instead of adding to it, and logs the new value.
	/// </summary>
	public void Temp( int amount)
	{
		PvEPoints = amount;
		Debug.Log("Pve = " + PvEPoints);
		Save();
	}

	public void AddPvPPoints(int amount)
	{
		PvPPoints += amount;
		Save();
	}

	/// <summary>
	/// Does nothing if a reward is already pending or Data has no zone for the total; 300 PvE plus
	/// 200 PvP looks up the zone for 500.
	/// </summary>
	public void AddNewReward()
	{
		if(Reward == null)
		{
			RewardZone zone = Data.Instance.Leaderboard.GetZone(AllPoints);
			if(zone != null)
			{
				Reward = new LeaderboardRewardState();
				Reward.Initialise(zone, AllPoints);
			
				Save();
			}
		}

	}

	public void Complete(bool state)
	{
		if(Reward != null)
		{
			Reward.Complete(state);
			Save();
		}
	}

	public void ClearReward()
	{
		if(Reward != null)
		{
			Reward = null;
		
			Save();
		}
	}

	/// <summary>
	/// Writes only when this instance is the fighter's leaderboard, so a detached or newly built
	/// state is never saved.
	/// </summary>
	private void Save()
	{
		if(GameState.Fighter != null && GameState.Fighter.Leaderboard != null && GameState.Fighter.Leaderboard == this)
		{
			GameState.SaveToCache();
		}
	}

	public JsonObject Serialise()
	{
		Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();
		dict.Add("pve", PvEPoints.ToJson());
		dict.Add("pvp", PvPPoints.ToJson());

		if(Reward != null)
		{
			dict.Add("reward", Reward.ToJson());
		}

		dict.Add("hash", GetHash().ToJson());

		return dict.ToJson();
	}

	/// <summary>
	/// Reward is replaced only when the key exists, otherwise the earlier value stays. A hash
	/// mismatch only logs and does not set GameState.Cheated.
	/// </summary>
	public void Deserialise(JsonObject json)
	{
		PvEPoints = json["pve"].Int;
		PvPPoints = json["pvp"].Int;
		if(json.Contains("reward"))
			Reward = json["reward"].To<LeaderboardRewardState>();

		if(GameState.AttemptedLoad == false)
		{
			if(json.Contains("hash"))
			{
				string hash = json["hash"].String;
				
				if(GetHash() != hash)
				{
					Debug.LogError("Leaderboard has been tampered with!");
				}
			}
		}
	}

	/// <summary>
	/// Only PvP points and the constant feed the hash: PvPPoints 10 gives twice LBVal minus 40.
	/// </summary>
	private string GetHash()
	{
		int val = LBVal - PvPPoints * 4 + LBVal;
		return val.HashToMD5();
	}
}

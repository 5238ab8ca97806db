/*
 * Tracks one leaderboard reward zone for a fighter: a points target, a reward id and a timer.
 * Initialise starts the zone timer; when it runs out, or when Complete is called, the state
 * switches to a cooldown timer. The end of that cooldown clears this reward from the fighter's
 * leaderboard and asks it for a new one.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class LeaderboardRewardState : ISerialisable, IDeserialisable
{
    #region Constructor

    public LeaderboardRewardState()
    {
        this.IsOnCooldown = false;
        this.Success = false;
    }

    #endregion // Constructor

    #region Properties

    public string ZoneId { get; private set; }
    public Cooldown EndTime { get; private set; }
    public bool IsOnCooldown { get; private set; }
    public int Points { get; private set; }
    public string Reward { get; private set; }
    public bool Success { get; private set; }

    #endregion // Properties

    #region Methods

    public void Initialise(RewardZone zone, int points)
    {
        ZoneId = zone.Id;
        // The target adds the zone gap to the given points, e.g. 100 points with a gap of 50 give
        // 150.
        Points = points + zone.Gap;
        UnityEngine.Debug.Log("Points " + points + " gap " + zone.Gap + " Points " + Points);
        this.Reward = zone.GetReward().Id;
        EndTime = new Cooldown(ZoneId, zone.Time, CooldownType.RewardZone);
        TimerManager.Instance.AddNew(EndTime, OnEndOfTimer);
    }

    void OnEndOfTimer(Cooldown cd)
    {
        Debug.Log("Reward Zone over");
        Complete(false);
    }

    public void Complete(bool success)
    {
        Success = success;
        BeginCooldown();
    }

    /// <summary>
    /// The zone is looked up again by ZoneId, so Initialise or Deserialise must have set it first;
    /// EndTime is replaced by the cooldown timer.
    /// </summary>
    public void BeginCooldown()
    {
        IsOnCooldown = true;
        var zone = Data.Instance.Leaderboard.GetZone(ZoneId);
        EndTime = new Cooldown(ZoneId, zone.Cooldown, CooldownType.RewardZone);
        TimerManager.Instance.AddNew(EndTime, OnEndOfCooldown);
    }

    void OnEndOfCooldown(Cooldown cd)
    {
        Debug.Log("Reward Zone over");
        GameState.Fighter.Leaderboard.ClearReward();
        GameState.Fighter.Leaderboard.AddNewReward();
    }

    #endregion // Methods

    #region ISerialisable

    public JsonObject Serialise()
    {
        var dict = new Dictionary<string, JsonObject>();
        dict.Add("id", ZoneId.ToJson());
        dict.Add("cd", EndTime.ToJson());
        dict.Add("on-cd", IsOnCooldown.ToJson());
        dict.Add("points", Points.ToJson());
        dict.Add("reward", Reward.ToJson());
        dict.Add("success", Success.ToJson());
        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        ZoneId = json["id"].String;
        EndTime = json["cd"].To<Cooldown>();
        IsOnCooldown = json["on-cd"].Boolean;

        // The timer is registered again on load, with the callback that matches the saved phase,
        // so a loaded state still moves on to its next phase.
        if (IsOnCooldown)
        {
            TimerManager.Instance.AddNew(EndTime, OnEndOfCooldown);
        }
        else
        {
            TimerManager.Instance.AddNew(EndTime, OnEndOfTimer);
        }

        Points = json["points"].Int;
        Reward = json["reward"].String;
        Success = json["success"].Boolean;
    }

    #endregion // ISerialisable
}

/* System */ using System;
/* System.Collections.Generic */ using System.Collections.Generic;
/* LanbeTia.Unity.Json */    using LanbeTia.Unity.Json;

// This is a fighter which has been ranked in a leaderboard
public class RankedFighter : ISerialisable, IDeserialisable, IGameData {
    /// <summary>
    /// Null until LeaderboardHud loads it; fighters still without a profile are dropped before
    /// display.
    /// </summary>
    public  FighterProfile  Profile     { get; set; }
    public  string          UserId      { get; set; }
    public  string          FighterId   { get; set; }
    public  string          Username    { get; set; }
    public  bool            IsOnline    { get; set; }
    public  int             Points      { get; set; }
    public  int             Rank        { get; set; }

    /// <summary>
    /// Lookups and tile selection key on FighterId through this property.
    /// </summary>
    public  string          Id          { get { return FighterId; } }

    public RankedFighter() { }

    /// <summary>
    /// Fills user data from the profile but leaves FighterId unset; points and rank both start at
    /// 1.
    /// </summary>
    public RankedFighter(FighterProfile profile) {
        Profile     = profile;
        UserId      = profile.State.User.Id;
        Username    = profile.State.User.Name;
        IsOnline    = false;
        Points      = 1;
        Rank        = 1;
    }      

    /// <summary>
    /// Leaves Profile null, Username unset and Rank 0 until filled in later.
    /// </summary>
    public RankedFighter(string userId, string fighterId, int points)   { UserId = userId; FighterId = fighterId;Points = points; }

    /// <summary>
    /// Writes six hyphenated keys; Profile is not part of the output.
    /// </summary>
    public JsonObject Serialise() {
        Dictionary<string, JsonObject> json = new Dictionary<string, JsonObject>();

        json.Add        ("user-id",      UserId        .ToJson());
        json.Add        ("fighter-id",   FighterId     .ToJson());
        json.Add        ("user-name",    Username      .ToJson());
        json.Add        ("online",       IsOnline      .ToJson());
        json.Add        ("points",       Points        .ToJson());
        json.Add        ("rank",         Rank          .ToJson());

        return json     .ToJson();
    }

    /// <summary>
    /// Only fighter-id is optional; the other five keys are read directly. Profile is left
    /// untouched.
    /// </summary>
    public void Deserialise(JsonObject json) {       
        UserId      = json["user-id"]   .String;
        json.Try("fighter-id", obj => FighterId = obj.String);
        Username    = json["user-name"] .String;
        IsOnline    = json["online"]    .Boolean;
        Points      = json["points"]    .Int;
        Rank        = json["rank"]      .Int;
    }
}

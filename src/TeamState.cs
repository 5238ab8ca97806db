/*
 * Holds the fighter's current team and stores only its id, turning the id back into a Team through
 * Data.Instance.Teams on load. SetTeam saves to the cache only when this is the active fighter's
 * team.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;

public class TeamState : ISerialisable, IDeserialisable
{
    public TeamState()
    {

    }

    public TeamState(FighterPreset preset)
    {
        CurrentTeam = preset.Team;
    }

    public TeamState(FighterInfo info)
    {
        CurrentTeam = info.Team;
    }

    public Team CurrentTeam { get; private set; }

    public void SetTeam(Team team)
    {
        CurrentTeam = team;
        Save();
    }

    #region Serialisation

    public JsonObject Serialise()
    {
        Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

        // A null team writes an empty object, and loading that object leaves CurrentTeam unset.
        if(CurrentTeam != null)
            dict.Add("id", CurrentTeam.Id.ToJson());

        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        if (json.Contains("id"))
            CurrentTeam = Data.Instance.Teams.GetTeam(json["id"].String);
    }
    #endregion

    void Save()
    {
        if (GameState.Fighter != null && GameState.Fighter.Team != null && GameState.Fighter.Team == this)
            GameState.SaveToCache();
    }
}

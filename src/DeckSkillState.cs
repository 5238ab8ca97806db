/*
 * Pairs a skill id with a perk id for one entry of a deck, and reads and writes them as JSON under
 * the keys id and perk-id.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

public class DeckSkillState : ISerialisable, IDeserialisable, IGameData
{
    #region Constructor

    public DeckSkillState()
    {
    }

    /// <summary>
    /// DeckState.SetSkills passes an empty perk id.
    /// </summary>
    public DeckSkillState(string id, string perkId)
    {
        this.Id = id;
        this.PerkId = perkId;
    }

    #endregion // Constructor

    #region Properties

    public string Id { get; private set; }
    public string PerkId { get; private set; }

    #endregion // Properties

    #region ISerialisable

    public JsonObject Serialise()
    {
        var dict = new Dictionary<string, JsonObject>();
        dict.Add("id", Id.ToJson());
        dict.Add("perk-id", PerkId.ToJson());
        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        Id = json["id"].String;
        PerkId = json["perk-id"].String;
    }

    #endregion // ISerialisable
}

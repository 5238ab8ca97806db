/*
 * Holds one saved deck: its id, name, description and list of skill entries, and its JSON form. A
 * new deck has an empty id, which DeckStateCollection.UpdateDeck treats as not yet added, and it
 * gets a real id from AddDeck.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;

public class DeckState : ISerialisable, IDeserialisable, IGameData
{
    #region Constructor

    public DeckState()
    {
        this.SetId(string.Empty);
        this.SetName("Custom Deck");
        Skills = new List<DeckSkillState>();
    }

    #endregion // Constructor

    #region Properties

    public string Id { get; private set; }
    public string Name { get; private set; }
    public string Description { get; private set; }
    public List<DeckSkillState> Skills { get; private set; }

    #endregion // Properties

    #region Methods

    public void SetId(string id)
    {
        this.Id = id;
    }

    public void SetName(string name)
    {
        this.Name = name;
    }

    /// <summary>
    /// Replaces the whole list, then adds each skill's move id with an empty perk id; AddSkill
    /// skips an id that FindById already finds in the list.
    /// </summary>
    public void SetSkills(List<Skill> skills)
    {
        Skills = new List<DeckSkillState>();

        for (int i = 0; i < skills.Count; i++)
        {
            AddSkill(skills[i].Move.Id, string.Empty);
        }
    }

    public void Clear()
    {
        Skills.Clear();
    }

    /// <summary>
    /// The initializer runs inside the class, so it can use the private setters; Id and Name from
    /// the source deck overwrite the constructor's defaults.
    /// </summary>
    public static DeckState Clone(DeckState deck)
    {
        return new DeckState()
        {
            Id = deck.Id,
            Name = deck.Name,
            Description = deck.Description,
            Skills = deck.Skills.Clone()
        };
    }

    public void AddSkill(string id, string perkId)
    {
        var skill = Skills.FindById(id);
        if (skill == null)
        {
            Skills.Add(new DeckSkillState(id, perkId));
        }
    }

    #endregion // Methods

    #region ISerialisable

    public JsonObject Serialise()
    {
        var dict = new Dictionary<string, JsonObject>();
        dict.Add("id", Id.ToJson());
        dict.Add("name", Name.ToJson());
        // Description is stored under the summary key.
        dict.Add("summary", Description.ToJson());
        dict.Add("skills", Skills.ToJson());
        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        Id = json["id"].String;
        Name = json["name"].String;
        Description = json["summary"].String;
        Skills = json["skills"].ToList<DeckSkillState>();
    }

    #endregion // ISerialisable
}

/*
 * SkillState holds one skill's id, level and use count; SkillStateCollection holds the fighter's
 * learned skills plus a list of ids flagged as changed. Adding a skill that is not yet known
 * creates it at level 0 and flags it, and the flag stays until RemoveChanged clears it. The
 * collection serialises only skill ids together with a salted MD5 digest over them, so every state
 * it reloads is rebuilt at level 0. A digest that does not match sets GameState.Cheated.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

public class SkillState : ISerialisable, IDeserialisable, IGameData
{
    public SkillState()
    {

    }

    public SkillState(string id, int level)
    {
        Id = id;
        Level = level;
    }

    public string Id { get; private set; }
    public int Level { get; private set; }

    // Count Needed Till Next Unlock
    public int UseCount { get; private set; }

    /// <summary>
    /// Passing reset as false keeps the use count across the level change.
    /// </summary>
    public void IncreaseLevel(bool reset = true)
    {
        Level++;

        if(reset)
        {
            UseCount = 0;
        }
    }

    /// <summary>
    /// Levels never go down: a lower value is ignored, and an equal one leaves the level as it is.
    /// </summary>
    public void UpdateLevel(int newLevel)
    {
        if (newLevel < Level)
            return;

        Level = newLevel;
    }

    public void IncreaseCount()
    {
        UseCount++;
    }

    #region Serialisation

    public JsonObject Serialise()
    {
        Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

        dict.Add("id", Id.ToJson());
        dict.Add("level", Level.ToJson());
        dict.Add("use", UseCount.ToJson());

        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        Id = json["id"].String;
        Level = json["level"].Int;
        UseCount = json["use"].Int;
    }
    #endregion
}

public class SkillStateCollection : ISerialisable, IDeserialisable
{
    private const string SkillVal = "lliks";

    private List<SkillState> m_States;
    private List<string> m_Changed;

    public SkillStateCollection()
    {
        m_Changed = new List<string>();
        m_States = new List<SkillState>();
    }

    /// <summary>
    /// Flagging does not save on its own; the flag reaches the cache with the next save, such as
    /// the one AddSkill or AddSkills makes.
    /// </summary>
    public void AddChanged(string id)
    {
        if (m_Changed.Contains(id) == false)
            m_Changed.Add(id);
    }

    public void RemoveChanged(string id)
    {
        if (m_Changed.Contains(id) == true)
        {
            m_Changed.Remove(id);
            Save();
        }
    }

    public bool HasChanged(string id)
    {
        return m_Changed.Contains(id);
    }

    /// <summary>
    /// Each skill is added without saving, and a single save follows the whole batch.
    /// </summary>
    public void AddSkills(List<Skill> skills)
    {
        for (int i = 0; i < skills.Count; i++)
        {
            AddSkillById(skills[i].Id);
        }
        Save();
    }

    public void AddSkill(string skill)
    {
        AddSkillById(skill);
        Save();
    }

    public bool IsLearned(string id)
    {
        return GetState(id) != null;
    }

    public SkillState GetState(string id)
    {
        return m_States.FindById(id);
    }

    public void IncreaseUseCount(Skill skill)
    {
        string id = skill.Move.Id;

        if(IsLearned(id))
        {
        }
    }

    void AddSkillById(string id)
    {
        SkillState state = GetState(id);

        // First Time Being Added
        if(state == null)
        {
            // A skill already present is left untouched, so adding it again keeps its level and
            // does not flag it.
            m_States.Add(new SkillState(id, 0));
            AddChanged(id);
        }
    }

    #region Serialisation

    public JsonObject Serialise()
    {
        List<string> ids = new List<string>();

        for (int i = 0; i < m_States.Count; i++)
        {
            ids.Add(m_States[i].Id);
        }

        Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

        dict.Add("changed", m_Changed.ToJson());
        dict.Add("skills", ids.ToJson());
        dict.Add("hash", GetHash().ToJson());

        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        if (json.Contains("changed"))
            m_Changed = json["changed"].ToListString();

        // When both keys exist, the skills branch below replaces whatever the states key produced,
        // with every level reset to 0.
        if (json.Contains("states"))
            m_States = json["states"].ToList<SkillState>();

        if(json.Contains("skills"))
        {
            m_States = new List<SkillState>();

            JsonObject arr = json["skills"];
            for (int i = 0; i < arr.Count; i++)
            {
                m_States.Add(new SkillState(arr[i].String, 0));
            }
        }

        // The tamper check runs only when GameState.AttemptedLoad is false and a hash was stored.
        if (GameState.AttemptedLoad == false)
        {
            if (json.Contains("hash"))
            {
                string hash = json["hash"].String;

                if (GetHash() != hash)
                {
                    Debug.LogError("Skill States has been tampered with!");
                    GameState.Cheated = true;
                }
            }
        }
    }
    #endregion

    #region Helper Methods

    void Save()
    {
        // Only if belongs to current player
        if (GameState.Fighter != null && GameState.Fighter.Skills != null && GameState.Fighter.Skills == this)
            GameState.SaveToCache();
    }

    string GetHash()
    {
        string value = string.Empty;
        // Ids are joined in list order and the salt is appended after them, so the digest depends
        // on the order in which skills were added.
        m_States.ForEach(s => value += s.Id);
        value += SkillVal;

        return value.HashToMD5();
    }
    #endregion
}

/*
 * Keeps a user's achievement states and decides which achievements are tracked. Initialise starts
 * from the root achievements, those that no achievement links to. It adds a state for each root
 * that has none, and walks into the links of every root whose state is complete, level by level.
 * Changes are written through Save, which caches the game state only when this collection is the
 * one attached to GameState.User.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using System.Linq;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class AchievementStateCollection : ISerialisable, IDeserialisable
{
    #region Constructor

    public AchievementStateCollection()
    {
        m_States = new List<AchievementState>();
    }

    #endregion // Constructor

    #region Properties

    private List<AchievementState> m_States;
    public List<AchievementState> States { get { return m_States; } }
    
    #endregion // Properties

    #region Methods

    public void Initialise()
    {
        Initialise(Data.Instance.Achievements.Achievements);
    }

    /// <summary>
    /// With A linked to B and B linked to C, only A is a root: the first run adds A, and once A is
    /// complete a later run finds it and adds B, while C waits for B. States are added without
    /// saving inside the walk, and one Save runs at the end.
    /// </summary>
    public void Initialise(List<Achievement> achieves)
    {
        List<string> linkedIds = new List<string>();
        achieves.ForEach(a => linkedIds.AddRange(a.Linked));
        linkedIds = linkedIds.Distinct().ToList();
        List<Achievement> current = achieves.FindAll(a => !linkedIds.Contains(a.Id));
        AddAndLoop(current, achieves);
        Save();
    }

    private void AddAndLoop(List<Achievement> current, List<Achievement> achieves)
    {
        current.ForEach(a =>
        {
            if (!Exists(a))
            {
                Add(a, false);
            }
            else if (CheckComplete(a))
            {
                CheckLinked(achieves, a);
            }
        });
    }

    private void CheckLinked(List<Achievement> achieves, Achievement current)
    {
        // Maps each linked id to the achievement with that id in the full list, then walks those
        // the same way.
        List<Achievement> linked = current.Linked.Extract(id => achieves.Find(a => a.Id == id));
        AddAndLoop(linked, achieves);
    }
    
    public AchievementState GetAchievement(Achievement achieve)
    {
        return GetAchievement(achieve.Id);
    }

    public AchievementState GetAchievement(string id)
    {
        var achieve = m_States.Find(a => a.Id == id);
        return achieve;
    }

    public bool Exists(Achievement achieve)
    {
        return Exists(achieve.Id);
    }

    public bool Exists(string id)
    {
        var achieve = GetAchievement(id);
        if (achieve == null)
        {
            return false;
        }

        return true;
    }

    public bool CheckComplete(Achievement achieve)
    {
        return CheckComplete(achieve.Id);
    }

    public bool CheckComplete(string id)
    {
        var exists = Exists(id);
        if (exists)
        {
            var achieve = GetAchievement(id);
            return achieve.IsComplete;
        }

        return false;
    }
    
    public void Add(Achievement achieve, bool save = true)
    {
        Add(achieve.Id, save);
    }

    /// <summary>
    /// Returns true only when a new state was created; an id that already has a state is left as it
    /// is.
    /// </summary>
    public bool Add(string id, bool save = true)
    {
        if (!Exists(id))
        {
            m_States.Add(new AchievementState(id));
            if (save)
            {
                Save();
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns null and saves nothing when no state has the id.
    /// </summary>
    public AchievementState UpdateRequirements(string id, double amount, double max)
    {
        var achieve = GetAchievement(id);
        if (achieve != null)
        {
            achieve.Increase(amount, max);
            Save();
            return achieve;
        }
        return null;
    }
    
    public void Complete(string id)
    {
        var achieve = GetAchievement(id);
        if (achieve != null)
        {
            achieve.Complete();
            Save();
        }
    }
    
    public void Save()
    {
        if(GameState.User != null)
            if(GameState.User.Achievements != null)
                if(GameState.User.Achievements == this)
                    GameState.SaveToCache();
    }

    #endregion // Methods

    #region ISerialisable

    public JsonObject Serialise()
    {
        var dict = new Dictionary<string, JsonObject>();
        dict.Add("states", m_States.ToJson());
        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        // Without a states key the existing list is kept.
        if (json.Contains("states"))
        {
            m_States = json["states"].ToList<AchievementState>();
        }
    }

    #endregion // ISerialisable

}

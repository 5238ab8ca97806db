/*
 * Holds fighter nicknames, presets, levels, per-fighter info and slot costs as a Unity asset, and
 * joins them to other game data once that data has loaded. OnEnable filters the starting nicknames
 * and links presets to nicknames. The Link methods then pass stock, teams, skills and rewards to
 * each preset, info or level, and list properties hand out Clone() results rather than the stored
 * lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FighterData : ScriptableObject
{
    [SerializeField]
    private List<FighterNickname> m_Nicknames;
    [SerializeField]
    private List<FighterPreset> m_Presets;
    [SerializeField]
    private List<FighterLevel> m_Levels;
    [SerializeField]
    private List<FighterInfo> m_Infos;
    [SerializeField]
    private List<int> m_SlotCosts;

    /// <summary>
    /// Not serialized, so it is rebuilt in OnEnable and stays null until that has run.
    /// </summary>
    private List<FighterNickname> m_StartingNicknames;

    public List<FighterNickname> StartingNicknames
    {
        get { return m_StartingNicknames.Clone(); }
    }

    public List<FighterNickname> AllNicknames
    {
        get { return m_Nicknames.Clone(); }
    }

    public List<FighterPreset> PresetFighters
    {
        get { return m_Presets.Clone(); }
    }

    public List<FighterInfo> Info
    {
        get { return m_Infos.Clone(); }
    }

    /// <summary>
    /// The slot count is the number of configured slot costs, one cost per slot.
    /// </summary>
    public int MaxSlots
    {
        get { return m_SlotCosts.Count; }
    }

    public int MaxLevel
    {
        get { return m_Levels.Count; }
    }

    /// <summary>
    /// Runs when Unity loads the asset, so nicknames are linked before any Link method is called
    /// from outside.
    /// </summary>
    private void OnEnable()
    {
        m_StartingNicknames = m_Nicknames.FindAll(n => n.IsStarting == true);

        m_Presets.ForEach(p => p.LinkNickname(m_Nicknames));
    }

    /// <summary>
    /// Matches on each level's Level value rather than its list position, and returns the type's
    /// default when no level matches.
    /// </summary>
    public FighterLevel GetLevelInfo(int level)
    {
        return m_Levels.Find(l => l.Level == level);
    }

    public FighterInfo GetFighterInfo(string id)
    {
        return m_Infos.FindById(id);
    }

    /// <summary>
    /// Index must not be negative; any index at or beyond MaxSlots costs 0, so with three costs
    /// index 3 returns 0.
    /// </summary>
    public int GetSlotCost(int index)
    {
        if (index < MaxSlots)
        {
            return m_SlotCosts[index];
        }

        return 0;
    }

    public FighterNickname GetNickname(string id)
    {
        return m_Nicknames.FindById(id);
    }

    public FighterNickname GetNicknameByName(string name)
    {
        return m_Nicknames.Find(obj => obj.Name == name);
    }

    /// <summary>
    /// Presets and fighter infos both take the same equipment, skins and bodies from the given
    /// stock.
    /// </summary>
    public void LinkStock(StockData stock)
    {
        foreach (FighterPreset preset in m_Presets)
        {
            preset.LinkEquipment(stock.AllEquipment);
            preset.LinkSkin(stock.Skins);
            preset.LinkBody(stock.Bodies);
        }
        foreach (FighterInfo info in m_Infos)
        {
            info.LinkEquipment(stock.AllEquipment);
            info.LinkSkin(stock.Skins);
            info.LinkBody(stock.Bodies);
        }
    }

    public void LinkTeam(List<Team> teams)
    {
        m_Presets.ForEach(p => p.LinkTeam(teams));
        m_Infos.ForEach(i => i.LinkTeam(teams));
    }

    public void LinkSkills(List<Skill> skills)
    {
        m_Infos.ForEach(i => i.LinkSkills(skills));
    }

    public void LinkRewards(List<Reward> rewards)
    {
        m_Levels.ForEach(l => l.LinkRewards(rewards));
    }
}

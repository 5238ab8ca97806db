/*
 * Keeps per-secondary statistics: a running total and a highest value for each pair of
 * SecondaryInfoType and SecondaryType, plus a list of used skills for each SecondaryType. The
 * constructor creates an entry for every enum value. The getters and setters default to
 * SecondaryType.None.
 */
using System.Collections.Generic;

public class SecondaryInfo
{
    private Dictionary<SecondaryInfoType, Dictionary<SecondaryType, int>> m_Stats;
    private Dictionary<SecondaryInfoType, Dictionary<SecondaryType, int>> m_StatsHighest;
    private Dictionary<SecondaryType, List<Skill>> m_UsedSkills;

    public SecondaryInfo()
    {
        var skillTypes = Utilities.GetValues<SecondaryType>();
        m_UsedSkills = new Dictionary<SecondaryType, List<Skill>>();
        skillTypes.ForEach((SecondaryType s) => { m_UsedSkills.Add(s, new List<Skill>()); });

        var types = Utilities.GetValues<SecondaryInfoType>();
        m_Stats = new Dictionary<SecondaryInfoType, Dictionary<SecondaryType, int>>();
        m_StatsHighest = new Dictionary<SecondaryInfoType, Dictionary<SecondaryType, int>>();
        types.ForEach((SecondaryInfoType i) => { m_Stats.Add(i, Utilities.FillWithAllEnum<SecondaryType, int>()); });
        types.ForEach((SecondaryInfoType i) => { m_StatsHighest.Add(i, Utilities.FillWithAllEnum<SecondaryType, int>()); });
    }

    public bool ExistsInStats(SecondaryInfoType type, SecondaryType secondary)
    {
        return m_Stats[type].ContainsKey(secondary);
    }

    public int GetStats(SecondaryInfoType type, SecondaryType secondary = SecondaryType.None)
    {
        return m_Stats[type][secondary];
    }

    public int GetHighestStats(SecondaryInfoType type, SecondaryType secondary = SecondaryType.None)
    {
        return m_StatsHighest[type][secondary];
    }

    /// <summary>
    /// Adds to the running total, whereas SetHighestStats overwrites the stored highest value
    /// without comparing against it.
    /// </summary>
    public void AddStats(SecondaryInfoType type, int value, SecondaryType secondary = SecondaryType.None)
    {
        m_Stats[type][secondary] += value;
    }

    public void SetHighestStats(SecondaryInfoType type, int value, SecondaryType secondary = SecondaryType.None)
    {
        m_StatsHighest[type][secondary] = value;
    }

    /// <summary>
    /// Returns the stored list itself, so any changes the caller makes alter this SecondaryInfo.
    /// </summary>
    public List<Skill> GetUsedSkills(SecondaryType type = SecondaryType.None)
    {
        return m_UsedSkills[type];
    }

    /// <summary>
    /// Appends, so earlier skills are kept across calls.
    /// </summary>
    public void SetUsedSkills(List<Skill> skills, SecondaryType type = SecondaryType.None)
    {
        m_UsedSkills[type].AddRange(skills);
    }

    /// <summary>
    /// Replaces every used-skill list with random picks from all skills and sets every running
    /// total to a random value; the highest values are left as they were.
    /// </summary>
    public void Randomise()
    {
        var skills = Singleton<Data>.Instance.Skills.AllSkills;
        var skillTypes = Utilities.GetValues<SecondaryType>();
        var types = Utilities.GetValues<SecondaryInfoType>();

        skillTypes.ForEach((SecondaryType s) => { m_UsedSkills[s] = GetRandomSkills(skills); });

        for (int i = 0; i < types.Count; i++)
        {
            for (int j = 0; j < skillTypes.Count; j++)
            {
                m_Stats[types[i]][skillTypes[j]] = Utilities.GetRandom(0, 3);
            }
        }
    }

    /// <summary>
    /// Picks may repeat a skill, and the list is empty when the drawn total is 0.
    /// </summary>
    private List<Skill> GetRandomSkills(List<Skill> allSkills)
    {
        var total = Utilities.GetRandom(0, 4);
        var skills = new List<Skill>();
        for (int i = 0; i < total; i++)
        {
            skills.Add(allSkills.GetRandom());
        }

        return skills;
    }
}

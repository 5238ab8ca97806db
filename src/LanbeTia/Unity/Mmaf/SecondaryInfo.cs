/*
 * Keeps secondary-effect statistics for each SecondaryInfoType, with a count and a separate
 * highest value for every SecondaryType, plus a list of used skills for each SecondaryType. The
 * constructor creates an entry for every enum value, which the indexers in AddStat,
 * GetHighestStat, SetHighestStat and GetUsedSkills rely on. Randomise fills the counts and skill
 * lists with random data for testing or display.
 */
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    public class SecondaryInfo
    {
        /// <summary>
        /// The outer key is the SecondaryInfoType and the inner map gives a value for each
        /// SecondaryType; m_StatsHighest has the same shape but is only read and written through
        /// GetHighestStat and SetHighestStat.
        /// </summary>
        Dictionary<SecondaryInfoType, Dictionary<SecondaryType, int>> m_Stats;
        Dictionary<SecondaryInfoType, Dictionary<SecondaryType, int>> m_StatsHighest;
        Dictionary<SecondaryType, List<Skill>> m_UsedSkills;

        public SecondaryInfo()
        {
            List<SecondaryType> secondaries = Utilities.GetValues<SecondaryType>();
            m_UsedSkills = new Dictionary<SecondaryType, List<Skill>>();

            secondaries.ForEach(s => m_UsedSkills.Add(s, new List<Skill>() ));

            var infoType = Utilities.GetValues<SecondaryInfoType>();

            m_Stats = new Dictionary<SecondaryInfoType, Dictionary<SecondaryType, int>>();
            m_StatsHighest = new Dictionary<SecondaryInfoType, Dictionary<SecondaryType, int>>();

            infoType.ForEach(i => m_Stats.Add(i, Utilities.FillWithAllEnum<SecondaryType, int>()));
            infoType.ForEach(i => m_StatsHighest.Add(i, Utilities.FillWithAllEnum<SecondaryType, int>()));
        }

        public bool ExistsInStats(SecondaryInfoType type, SecondaryType secondary)
        {
            return m_Stats[type].ContainsKey(secondary);
        }

        public int GetStat(SecondaryInfoType type, SecondaryType secondary = SecondaryType.None)
        {
            // Returns 0 for an inner key that is missing, whereas AddStat and GetHighestStat index
            // directly and expect the key to exist.
            if (m_Stats[type].ContainsKey(secondary)) return m_Stats[type][secondary];
            else return 0;
        }

        public void AddStat(SecondaryInfoType type, int value, SecondaryType secondary = SecondaryType.None)
        {
            m_Stats[type][secondary] += value;
        }

        public int GetHighestStat(SecondaryInfoType type, SecondaryType secondary = SecondaryType.None)
        {
            return m_StatsHighest[type][secondary];
        }

        public void SetHighestStat(SecondaryInfoType type, int value, SecondaryType secondary = SecondaryType.None)
        {
            m_StatsHighest[type][secondary] = value;
        }

        public void ClearStat(SecondaryInfoType type)
        {
            // Replaces both tables for this one type with freshly filled maps; the other types
            // keep their values.
            m_Stats[type] = Utilities.FillWithAllEnum<SecondaryType, int>();
            m_StatsHighest[type] = Utilities.FillWithAllEnum<SecondaryType, int>();
        }

        public List<Skill> GetUsedSkills(SecondaryType type = SecondaryType.None)
        {
            // Returns the stored list itself, so changes the caller makes to it change this
            // object's state.
            return m_UsedSkills[type];
        }

        public void SetUsedSkills(List<Skill> skills, SecondaryType type = SecondaryType.None)
        {
            // Appends instead of replacing, so repeated calls build up the list.
            m_UsedSkills[type].AddRange(skills);
        }

        public void Randomise()
        {
            List<Skill> skills = Singleton<Data>.Instance.Skills.AllSkills;
            List<SecondaryType> infoType = Utilities.GetValues<SecondaryType>();
            List<SecondaryInfoType> statTypes = Utilities.GetValues<SecondaryInfoType>();

            // Each SecondaryType gets its own new random selection; m_StatsHighest is left
            // unchanged.
            infoType.ForEach(s=> m_UsedSkills[s] = GetRandomSkills(skills));

            for(int i = 0; i < statTypes.Count; i++)
            {
                for(int j = 0; j < infoType.Count; j++)
                {
                    m_Stats[statTypes[i]][infoType[j]]= Utilities.GetRandom(0, 3);
                }
            }
        }

        private List<Skill> GetRandomSkills(List<Skill> allSkills)
        {
            // Each pick is independent, so the same skill may appear more than once.
            int amount = Utilities.GetRandom(0, 4);

            List<Skill> skills = new List<Skill>();

            for(int i = 0; i < amount; i++)
                skills.Add(allSkills.GetRandom());

            return skills;
        }
    }
}

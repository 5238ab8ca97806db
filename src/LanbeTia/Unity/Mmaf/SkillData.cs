/*
 * Unity asset that holds every skill and its extra move info. When enabled, it collects the skill
 * ids, links each skill to its move info, clones the skills and sorts the clones into lists by
 * discipline. The discipline queries return copies of those clone lists, while id lookups return
 * the original skills.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class SkillData : ScriptableObject
    {

        [SerializeField]
        private List<Skill> m_Skills;
        [SerializeField]
		private List<ExtraMoveInfo> m_MoveInfo;

		private Dictionary<Discipline, List<Skill>> m_Disciplines;
		private List<Skill> m_CloneSkills;
		private HashSet<string> m_AllIds;

        #region Properties

        public List<Skill> AllSkills
        {
            get
            {
                return m_Skills.Clone();
            }
        }

		public List<ExtraMoveInfo> MoveInfos
		{
			get
			{
				return m_MoveInfo.Clone();
			}
		}

        #endregion

        #region Methods
        
        private void OnEnable()
        {
            m_AllIds = new HashSet<string>();
            m_Skills.ForEach((s) => { m_AllIds.Add(s.Id); });

            // Linking happens before cloning, so the clones carry the same move info.
            for (int i = 0; i < m_Skills.Count; i++)
			{
				m_Skills[i].LinkMoveInfo(m_MoveInfo);
			}

			m_CloneSkills = m_Skills.Extract((s) => { return Skill.Clone(s); });

            m_Disciplines = new Dictionary<Discipline, List<Skill>>();

            // Every discipline value gets a list up front, so the loop below can index by the
            // move's discipline.
            var values = Utilities.GetValues<Discipline>();
            for (int i = 0; i < values.Count; i++)
            {
                m_Disciplines.Add(values[i], new List<Skill>());
            }

            for (int i = 0; i < m_CloneSkills.Count; i++)
            {
                var move = m_CloneSkills[i].Move;
                m_Disciplines[move.Discipline].Add(m_CloneSkills[i]);
            }
        }

        public List<Skill> GetSkills(Discipline discipline)
        {
            // None means no discipline filter: every skill.
            if (discipline == Discipline.None)
                return m_CloneSkills.Clone();

            // Basic means the disciplines listed in the training data plus Basic itself,
            // concatenated in that order.
            if (discipline == Discipline.Basic)
            {
				var disipline = Data.Instance.Training.Disciplines.Extract((d) => { return d.Type; });
                disipline.Add(Discipline.Basic);

				return disipline.Extract((d) => { return m_Disciplines[d].Clone(); }).Flatten();
            }

            // Reached only for a discipline with no list, meaning one not returned by
            // Utilities.GetValues; callers get null.
            if (!m_Disciplines.ContainsKey(discipline))
            {
                Debug.LogError("Accessing discipline that doesn't exist - " + discipline);
                return null;
            }
            else
            {
                return m_Disciplines[discipline].Clone();
            }

        }

        public List<Skill> GetSkills(Discipline discipline, Category category)
        {
            var skills = GetSkills(discipline);
            return category == Category.None ? skills : skills.FindAll(s => s.Move.Category == category);
        }

        public List<Skill> GetSkills(List<string> ids)
        {
            return ids.Extract(id=>GetSkill(id));
        }

        public Skill GetSkill(string id)
        {
            return m_Skills.FindById(id);
        }

        public List<Skill> GetSkillsExceptBasic() {

            return m_Skills.FindAll(s=>s.Move.Discipline!=Discipline.Basic);
        }

        /// <summary>
        /// Reads MoveInfo on every skill, so each needs linked info. Distinct compares references,
        /// which drops repeats such as the Basic skills when the training data also lists Basic.
        /// </summary>
        public List<Skill> GetStarting(Discipline discipline)
        {
            return GetSkills(discipline).FindAll(s=>s.MoveInfo.IsStarting).Distinct().ToList();
        }


        /// <summary>
        /// Results for separate disciplines are concatenated without removing repeats.
        /// </summary>
        public List<Skill> GetStarting(List<Discipline> disciplines)
        {
            return disciplines.Extract(d => GetStarting(d)).Flatten();
        }

        public bool SkillExists(string id)
        {
           return m_AllIds.Contains(id);
        }

        #endregion
    }
}

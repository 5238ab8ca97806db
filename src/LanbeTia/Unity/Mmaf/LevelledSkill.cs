/*
 * LevelledSkill pairs a skill id with a level. GetSkills turns a list of pairs into levelled Skill
 * copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class LevelledSkill : IGameData
	{
		[SerializeField] 
		private string m_SkillId;
		[SerializeField]
		private int m_Level;

		public string Id 
		{
			get { return m_SkillId; } 
		}

		public int Level
		{
			get { return m_Level; }
		}

		public static List<Skill> GetSkills(List<LevelledSkill> levelledSkills)
		{
			var ids = levelledSkills.Extract (s => s.Id);
			var skills = Data.Instance.Skills.GetSkills (ids);

			// The skills are cloned so that setting a level does not change the shared skills held
			// in Data.
			var newSkills = skills.Extract (s => Skill.Clone (s));

			for (int i = 0; i < newSkills.Count; i++) 
			{
				// Each clone gets its level back from the pair whose id matches it.
				var pairedSkill = levelledSkills.FindById (newSkills [i].Id);
				newSkills [i].SetLevel (pairedSkill.m_Level);
			}

			return newSkills;
		}
	}
}

/*
 * FighterInfo is the serialized record of one fighter. It stores ids for team, body, head, skin,
 * equipment and deck skills, plus a belt per training discipline. The NonSerialized fields hold
 * the objects those ids resolve to. They are filled only by the Link methods, so Team, Skin, Body
 * and Head read null until linking has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public class FighterInfo : GameData
	{
		/// <summary>
		/// The concrete subclass gives the generic Map a closed type that Unity can serialize as a
		/// field.
		/// </summary>
		[System.Serializable]
		public class DisciplineLevel : Map<Discipline, DisciplineBelt> { }

		[SerializeField]
		private string m_FighterName;
		[SerializeField]
		private int m_Level;
		[SerializeField]
		private int m_Wins;
		[SerializeField]
		private int m_Losses;
		[SerializeField]
		private string m_LocationId;
		[SerializeField]
		private long m_Debut;
		[SerializeField]
		private List<Discipline> m_Disciplines;
		[SerializeField]
		private string m_TeamId;
		[SerializeField]
		private List<string> m_EquipmentIds;
		[SerializeField]
		private string m_SkinId;
		[SerializeField]
		private string m_BodyId;
		[SerializeField]
		private string m_HeadId;
		[SerializeField]
		private DisciplineLevel m_DisciplineLevels;
		[SerializeField]
		private List<LevelledSkill> m_SkillsInDeck;

		[NonSerialized]
		private Team m_Team;
		[NonSerialized]
		private List<EquippableVariant> m_Equipment;
		[NonSerialized]
		private EquippableVariant m_Skin;
		[NonSerialized]
		private BodyType m_Body;
		[NonSerialized]
		private HeadType m_Head;
		[NonSerialized]
		private List<Skill> m_Skills;

		public override string Name
		{
			get { return m_FighterName; }
		}

		public int Level
		{
			get { return m_Level; }
		}

		public int Wins
		{
			get { return m_Wins; }
		}

		public int Losses
		{
			get { return m_Losses; }
		}

		public string Location
		{
			get { return m_LocationId; }
		}

		public long Debut
		{	
			get { return m_Debut; }
		}

		public List<Discipline> Disciplines
		{
			get { return m_Disciplines.Clone (); }
		}

		public Team Team
		{
			get { return m_Team; }
		}

		public List<EquippableVariant> Equipment
		{
			get { return m_Equipment.Clone (); }
		}

		public EquippableVariant Skin
		{
			get { return m_Skin; }
		}

		public BodyType Body
		{
			get { return m_Body; }
		}

		public HeadType Head
		{
			get { return m_Head; }
		}

		public List<Skill> Skills
		{ 
			get { return m_Skills.Clone (); }
		}

		public List<Discipline> GetTrainingDisciplines()
		{
			return m_DisciplineLevels.Keys.ToList ();
		}

		/// <summary>
		/// A discipline with no entry gives DisciplineBelt.None.
		/// </summary>
		public DisciplineBelt GetTrainingBelt(Discipline discipline)
		{
			return m_DisciplineLevels.ContainsKey(discipline)
				? m_DisciplineLevels [discipline]
				: DisciplineBelt.None;
		}

		public DisciplineBelt GetHighestBelt()
		{	
			// Belts are compared by their underlying int values. An empty map makes Max throw
			// InvalidOperationException.
			return (DisciplineBelt)m_DisciplineLevels.Values.ToList().Max(b => (int)b);
		}

		public void LinkSkills(Dictionary<string, Skill> skills)
		{	
			// Each deck entry clones the shared skill before setting its level, so two fighters
			// using the same skill keep separate levels. An id missing from the dictionary throws
			// KeyNotFoundException.
			m_Skills = m_SkillsInDeck.Extract (s => 
			{
				var skill = Skill.Clone(skills[s.Id]);

				skill.SetLevel(s.Level);

				return skill;
			});
		}

		public void LinkTeam(Dictionary<string, Team> teams)
		{
			// A team id missing from the dictionary throws KeyNotFoundException.
			m_Team = teams [m_TeamId];
		}

		public void LinkBody(Dictionary<string, BodyType> bodies)
		{
			m_Body = bodies [m_BodyId];
			// The head is looked up on the body just resolved, so the body id must resolve first.
			m_Head = m_Body.GetHead (m_HeadId);
		}

		public void LinkSkin(StockData stock)
		{
			m_Skin = stock.GetSkinVariant (m_SkinId);
		}

		public void LinkEquipment(StockData stock)
		{
			m_Equipment = m_EquipmentIds.Extract (id => stock.GetEquipmentVariant (id));
		}
	}
}

/*
 * FighterData is a ScriptableObject holding preset fighters, the level table, fighter records and
 * slot costs. Its Link methods fill each entry's runtime references from other data sets. Data
 * calls them in the order skills, team, stock, then rewards.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public class FighterData : ScriptableObject
	{
		[SerializeField] 
		private List<FighterPreset> m_Presets;
		[SerializeField]
		private List<FighterLevel> m_Levels;
		[SerializeField]
		private List<FighterInfo> m_Infos;
		[SerializeField]
		private List<Cost> m_SlotCosts;

		public List<FighterPreset> PresetFighters
		{ 
			get { return m_Presets.Clone(); }
		}

		public List<FighterInfo> Info
		{
			get { return m_Infos.Clone(); }
		}

		public int MaxSlots
		{			
			get { return m_SlotCosts.Count; }
		}

		public int MaxLevel
		{
			// This counts the entries in the level table. It does not read the largest Level
			// value.
			get { return m_Levels.Count; }
		}

		public FighterLevel GetLevelInfo(int level) 
		{ 
			// The result is null when no entry has this level.
			return m_Levels.Find(l => l.Level == level); 
		}

		public Cost GetSlotCost(int index) 
		{ 
			// An index past the end gives null. A negative index throws
			// ArgumentOutOfRangeException.
			return index < MaxSlots ? m_SlotCosts[index] : null; 
		}

		#region Linking

		public void LinkStock(StockData stock)
		{
			// Only presets use the nickname lookup, because FighterInfo has no nickname.
			var nicknames = stock.Nicknames.ConvertToDict();
			var bodyTypes = stock.Bodies.ConvertToDict();

			m_Presets.ForEach (p => 
			{                               
				p.LinkEquipment (stock);
				p.LinkSkin (stock);
				p.LinkNickname (nicknames);
				p.LinkBody (bodyTypes);
			});

			m_Infos.ForEach (i => 
			{                                
				i.LinkEquipment (stock);
				i.LinkSkin (stock);
				i.LinkBody (bodyTypes);
			});
		}

		public void LinkTeam(Dictionary<string, Team> teams)
		{
			m_Presets.ForEach (p => 
			{
				p.LinkTeam (teams);
			});

			m_Infos.ForEach (i => 
			{
				i.LinkTeam (teams);
			});
		}

		#endregion

		public void LinkSkills(Dictionary<string, Skill> skills)
		{
			m_Infos.ForEach (i => 
			{
				i.LinkSkills (skills);
			});
		}

		public void LinkRewards(Dictionary<string, Reward> rewards)
		{
			m_Levels.ForEach (l => l.LinkRewards (rewards));
		}

		public FighterInfo GetInfo(string id)
		{			
			// The result is null when no record has this id.
			return m_Infos.Find (i => i.Id == id);
		}

	}
}

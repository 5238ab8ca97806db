/*
 * Holds the authored quest list and its requirements, grouped by kind, and answers lookups against
 * the user's saved quest state. When enabled, it pools all requirement lists into one. It then
 * lets each quest link its requirement from that pool, and then link its next quest from the quest
 * list. UpdateCurrent turns the user's active quest ids into quest objects and passes the tracker
 * to each quest's requirement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class QuestData : ScriptableObject
	{
		#region Serialized Fields
		
		[SerializeField]
		private List<Quest> m_Quests;

		[SerializeField]
		private List<QuestCareerRequirement> m_CareerRequirements;

		[SerializeField]
		private List<QuestTrainingRequirement> m_TrainingRequirements;

		[SerializeField]
		private List<QuestMiscRequirement> m_MiscRequirements;

		[SerializeField]
		private List<QuestBasicRequirement> m_BasicRequirements;

		[SerializeField]
		private List<QuestVipRequirement> m_VipRequirements;

		#endregion

		#region Private Fields
		
		private List<QuestRequirement> m_AllRequirements;
		
		#endregion

		#region Unity Methods
		
		private void OnEnable()
		{
			// The pool must be filled before LinkRequirement runs, because each quest is handed
			// this combined list to link against.
			m_AllRequirements = new List<QuestRequirement>();
			m_CareerRequirements.ForEach(r => m_AllRequirements.Add(r));
			m_TrainingRequirements.ForEach(r => m_AllRequirements.Add(r));
			m_MiscRequirements.ForEach(r => m_AllRequirements.Add(r));
			m_BasicRequirements.ForEach(r => m_AllRequirements.Add(r));
			m_VipRequirements.ForEach(r => m_AllRequirements.Add(r));
			
			m_Quests.ForEach(s => s.LinkRequirement(m_AllRequirements));
			
			m_Quests.ForEach(s => s.LinkNext(m_Quests));
		}
		
		#endregion
		
		#region Public Methods
		
		public List<Quest> GetVipQuests()
		{
			return m_Quests.FindAll(q => q.Type == QuestType.Vip);
		}
		
		public Quest GetQuest(string id)
		{
			return m_Quests.FindById(id);
		}
		
		public List<Quest> GetFirstQuests()
		{
			List<Quest> quests = new List<Quest>();
			// Each Find returns null when a type has no quest without a previous one. RemoveAll
			// drops those nulls, so the list holds zero to three quests.
			quests.Add(m_Quests.Find(q => q.Type == QuestType.Career && !q.HasPrevious));
			quests.Add(m_Quests.Find(q => q.Type == QuestType.Training && !q.HasPrevious));
			quests.Add(m_Quests.Find(q => q.Type == QuestType.Misc && !q.HasPrevious));
			quests.RemoveAll(q => q == null);
			return quests;
		}
		
		public Quest GetFirstVip()
		{
			return m_Quests.Find(q => q.Type == QuestType.Vip && !q.HasPrevious);
		}
		
		public Quest GetIncompleteQuest(QuestType type)
		{
			// Returns the first quest of the type, in authored order, that the user has not
			// completed, or null if there is none.
			return m_Quests.Find(q => q.Type == type && !GameState.User.Quests.IsComplete(q.Id));
		}
		
		private Quest GetQuestFromRequirement(string id)
		{
			return m_Quests.Find(q => q.Requirement.Id == id);
		}
		
		public List<Quest> GetCurrent(bool excludeIncrementals)
		{
			QuestStateCollection qsc = GameState.User.Quests;
			var ids = qsc.Active.Extract(s => s.Id);
			// An active id with no matching quest becomes null here and is removed on the next
			// line.
			var quests = ids.Extract(id => GetQuest(id));
			quests.RemoveAll(q => q == null);
			if(excludeIncrementals)
				quests.RemoveAll(q => !q.Requirement.Set);
			
			return quests;
		}
		
		public void UpdateCurrent(object obj, bool excludeIncrementals)
		{
			List<Quest> quests = GetCurrent(excludeIncrementals);
			quests.ForEach(s => s.UpdateRequirement(obj));
		}
		
		public Quest GetBasic()
		{
			var requirement = m_BasicRequirements.GetRandom();
			Quest quest = GetQuestFromRequirement(requirement.Id);
			// Keeps drawing random basic requirements until one belongs to a quest that exists and
			// is not already active.
			while(quest == null || GameState.User.Quests.IsActive(quest.Id))
			{
				requirement = m_BasicRequirements.GetRandom();
				quest = GetQuestFromRequirement(requirement.Id);
			}
			
			return quest;
		}

		public void LinkRewards(Dictionary<string, Reward> rewards)
		{
			m_Quests.ForEach(obj => obj.LinkRewards(rewards));
		}
		
		#endregion
	}
}

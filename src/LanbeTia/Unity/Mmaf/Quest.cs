/*
 * Quest is one link in a quest chain, with a requirement, rewards and an optional next quest.
 * LinkNext sets both the forward link and the next quest's back link, so chain walking depends on
 * every quest having been linked. UpdateRequirement records progress in GameState.User.Quests.
 * Claim completes the quest and adds the quest that follows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class Quest : GameData
	{
		public const string Prefix = "que";

		[SerializeField]
		private string m_RequirementId;
		[SerializeField]
		private string m_NextId;
		[SerializeField]
		private List<string> m_RewardIds;

		[NonSerialized]
		private Quest m_Previous;
		[NonSerialized]
		private Quest m_Next;
		[NonSerialized]
		private QuestRequirement m_Requirement;

		
		public bool HasPrevious
		{
			get
			{
				return m_Previous != null;
			}
		}

		public QuestType Type
		{
			get
			{
				return m_Requirement.Type;
			}
		}

		public QuestRequirement Requirement
		{
			get
			{
				return m_Requirement;
			}
		}

		public List<Reward> Rewards
		{
			get;
			private set;
		}

		public Quest Next
		{
			get
			{
				return m_Next;
			}
		}
				
		public void Claim()
		{
		    var next = m_Next;
			
            if (next == null) 
            {
                var questState = GameState.User.Quests.GetState(m_Id);
                // The quest's position in the active list is used as its QuestType.
                var questType = (QuestType) GameState.User.Quests.Active.IndexOf(questState);

                GameState.User.Quests.Complete(m_Id);

                // With no linked next quest, an incomplete quest of the same type is preferred,
                // and GetBasic is the fallback.
                var incomplete = Data.Instance.Quests.GetIncompleteQuest(questType);

                if (incomplete != null)
                {
                    next = incomplete;
                }
                else
                {
                    next = Data.Instance.Quests.GetBasic();
                }
            } 
            else 
            {
                GameState.User.Quests.Complete(m_Id);
            }

            GameState.User.Quests.Add(next, GameState.User);

			// Rewards must be linked and non-empty here, because an empty list makes Rewards[0]
			// throw ArgumentOutOfRangeException.
			MMAFAnalytics.Instance.Quest("claimed:" + m_Id, (int)Rewards[0].GetInt());
		}

		public void UpdateRequirement(object obj)
		{
			// Max is read before Update runs, so the value passed on is the maximum as it stood
			// before this update.
			var max = m_Requirement.Max;

			var status = m_Requirement.Update (obj);

			// Non-VIP quests store their count, using Set or Update according to status.Set, and
			// only while incomplete. VIP quests only bump a counter on success.
			if(Type != QuestType.Vip)
			{
				if(!GameState.User.Quests.IsComplete(Id))
				{
					if(!status.Set)
                    {
						GameState.User.Quests.UpdateRequirements(Id, status.Count, max);
                    }
                    else
                    {
						GameState.User.Quests.SetRequirements (Id, status.Count, max);
					}
				}
			}
            else
            {
                if(status.Success)
                {
					GameState.User.Quests.IncrementVip ();
                }
            }
		}

		/// <summary>
		/// The recursion returns the oldest quest first. For a chain A to B to C, calling this on C
		/// gives [A, B].
		/// </summary>
		public List<Quest> GetPreviousQuests()
		{
			if (!HasPrevious)
				return new List<Quest>();

			var quests = m_Previous.GetPreviousQuests ();

            quests.Add(m_Previous);

			return quests;
		}

		public void LinkRequirement(List<QuestRequirement> requirements)
		{			
			m_Requirement = requirements.FindById (m_RequirementId);
		}

		public void LinkRewards(Dictionary<string, Reward> rewards)
		{
			Rewards = m_RewardIds.Extract (id => rewards [id]);
		}

		public void LinkNext(List<Quest> quests)
		{
			// The back link is set only when the next id is found.
			m_Next = quests.FindById (m_NextId);

			if(m_Next != null)
				m_Next.m_Previous = this;
		}
	}
}

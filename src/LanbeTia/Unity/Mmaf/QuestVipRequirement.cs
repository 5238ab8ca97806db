/*
 * Scores VIP quest requirements. The serialized VIP type picks one check: login, a shown sharing
 * prompt, best fighter level or friend count. The base location check runs first, and its failing
 * status is returned directly.
 */
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public class QuestVipRequirement : QuestRequirement
	{
		#region Serialized Fields
		
		/// <summary>
		/// These flags are static, so Unity does not serialize them. They are shared by every
		/// instance and start false each run.
		/// </summary>
		public static bool ShownFacebook = false;

		public static bool ShownTwitter;

		[SerializeField]
		private QuestVipType m_Type;
		
		#endregion

		#region Properties
		
		public override QuestType Type
		{
			get { return QuestType.Vip; }
		}

		public QuestVipType VipType
		{
			get { return m_Type; }
		}
		
		#endregion

		#region Public Methods
		
		public override RequirementStatus Update(object trackerObj)
		{
			int count = 0;
			bool success = true;
			
			QuestTracker tracker = trackerObj as QuestTracker;
			if(tracker != null)
			{
				RequirementStatus status = base.Update(trackerObj);
				if(!status.Success)
					return status;
				
				if(m_Type == QuestVipType.Login)
				{
					bool loggedIn = GameState.User.Network.LoggedIn;
					if(!loggedIn)
						success = false;
					
					// This line assigns rather than adds. The count is still 0 here, so the result
					// is the same.
					count = loggedIn ? 1 : 0;
				}
				
				if(m_Type == QuestVipType.Facebook)
				{
					bool shareFanpage = ShownFacebook;
					if(!shareFanpage)
						success = false;
					
					count += shareFanpage ? 1 : 0;
				}
				
				if(m_Type == QuestVipType.Twitter)
				{
					bool shareTwitter = ShownTwitter;
					if(!shareTwitter)
						success = false;
					
					count += shareTwitter ? 1 : 0;
				}
				
				if(m_Type == QuestVipType.FighterLevel)
				{
					var levels = GameState.User.Fighters.Extract(f => f.State.Level);
					int max = 0;
					// With no fighters the level stays 0, so any positive Max fails.
					if(GameState.User.Fighters.Count > 0)
					{
						max = levels.Highest();
					}
					
					if(max < this.Max)
						success = false;
					
					count += max;
				}
				
				if(m_Type == QuestVipType.InviteFriend)
				{
					// Counts the entries of the Friend kind and compares that number with Max as a
					// minimum.
					int friendsCount = GameState.User.Friends.Count(FriendList.Friend);
					if(friendsCount < this.Max)
						success = false;
					
					count += friendsCount;
				}
			}
			
			return new RequirementStatus(success, count, this.m_Set);
		}
		
		#endregion
	}
}

/*
 * Scores career quest requirements from the user's fighters. It checks story node completion,
 * total story stars and champion star status, and each check is switched on by its own field. The
 * base location check runs first, and a failing status from it is returned as is.
 */
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public class QuestCareerRequirement : QuestRequirement
	{
		#region Serialized Fields
		
		[SerializeField]
		private string m_NodeId;

		[SerializeField]
		private bool m_Stars;

		[SerializeField]
		private bool m_ChampionStars;
		
		#endregion

		#region Properties
		
		public override QuestType Type
		{
			get { return QuestType.Career; }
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
				
				if(!string.IsNullOrEmpty(m_NodeId))
				{
					// This check is met if any fighter has completed the node. The count gains 1,
					// not the number of fighters that completed it.
					var completes = GameState.User.Fighters.Extract(f => f.Story.IsNodeComplete(m_NodeId));
					var complete = completes.Contains(true);
					if(!complete)
						success = false;
					
					count += complete ? 1 : 0;
				}
				
				if(m_Stars)
				{
					var stars = GameState.User.Fighters.Extract(f => f.Story.GetTotalStars());
					// Compares the value Highest picks from the fighters' total story stars with
					// Max, and adds that value to the count.
					var highest = stars.Highest();
					if(highest < this.Max)
						success = false;
					
					count += highest;
				}
				
				if(m_ChampionStars)
				{
					var completes = GameState.User.Fighters.Extract(f => Singleton<Data>.Instance.Story.IsChampionNodesStarCount(f));
					var complete = completes.Contains(true);
					if(!complete)
						success = false;
					
					count += complete ? 1 : 0;
				}
			}
			
			// Without a QuestTracker, every check is skipped and the result is success with count
			// 0.
			return new RequirementStatus(success, count, this.m_Set);
		}
		
		#endregion
	}
}

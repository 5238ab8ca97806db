/*
 * Scores training quest requirements from the user's fighters. It covers belt or star progress,
 * available skills, minigame high scores and unlocked disciplines. Each is compared with Max using
 * the value Highest picks across fighters. The base location check runs first, and its failing
 * status is returned directly.
 */
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public class QuestTrainingRequirement : QuestRequirement
	{
		#region Serialized Members
		
		[SerializeField]
		private DisciplineBelt m_Belt;

		[SerializeField]
		private TrainingLocation m_Location;

		[SerializeField]
		private bool m_Moves;

		/// <summary>
		/// A negative value makes the belt check use plain belt counts. Zero or more counts stars
		/// at this level for the belt and the training location.
		/// </summary>
		[SerializeField]
		private int m_Stars;

		[SerializeField]
		private bool m_MinigamePoints;

		[SerializeField]
		private bool m_Discipline;
		
		#endregion

		#region Properties
		
		public override QuestType Type
		{
			get { return QuestType.Training; }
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
				
				if(m_Belt != DisciplineBelt.None)
				{
					if(m_Stars < 0)
					{
						var trainingCounts = GameState.User.Fighters.Extract(f => f.Training.GetBeltCount(m_Belt));
						var highest = trainingCounts.Highest();
						if(highest < this.Max)
							success = false;
						
						count += highest;
					}
					else
					{
						// Only runs when m_Belt is set, so a star value of zero or more without a
						// belt checks nothing.
						var stars = GameState.User.Fighters.Extract(f => f.Training.GetStarCounts(m_Stars, m_Belt, m_Location));
						var highest = stars.Highest();
						if(highest < this.Max)
							success = false;
						
						count += highest;
					}
				}
				
				if(m_Moves)
				{
					var skillCount = GameState.User.Fighters.Extract(f => f.Skills.GetAvailableCount());
					var highest = skillCount.Highest();
					if(highest < this.Max)
						success = false;
					
					count += highest; 
				}
				
				if(m_MinigamePoints)
				{
					// Uses m_Belt as the score key, even when it is None and the belt check above
					// is off.
					var scores = GameState.User.Fighters.Extract(f => f.Training.GetHighestScore(m_Belt));
					var highest = scores.Highest();
					if(highest < this.Max)
						success = false;
					
					count += highest;
				}

				if(m_Discipline)
				{
					var unlockedCounts = GameState.User.Fighters.Extract(f => f.Training.GetUnlockedDisciplines().Count);
					var highest = unlockedCounts.Highest();
					if(highest < this.Max)
						success = false;
					
					count += highest;					
				}
			}
			
			// The counts of all enabled checks are summed. For example, a belt highest of 3 plus a
			// skill highest of 12 gives 15.
			return new RequirementStatus(success, count, this.m_Set);
		}
		
		#endregion
	}
}

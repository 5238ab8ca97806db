/*
 * Scores a basic quest requirement. Each enabled condition is checked against the shared Max
 * threshold, and each checked value is added into one count. The inherited location check runs
 * first, and if it fails its status is returned unchanged. Belt, star and equipment checks read
 * the user's fighter roster. Damage, defence, secondary and discipline checks read the tracker's
 * fighter stamp, and they are skipped when the tracker has no stamp.
 */
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public class QuestBasicRequirement : QuestRequirement
	{
		#region Serialized Fields
		
		[SerializeField]
		private DisciplineBelt m_Belt;

		[SerializeField]
		private bool m_Won;

		[SerializeField]
		private bool m_Damage;

		[SerializeField]
		private bool m_Defended;

		/// <summary>
		/// This field filters the damage and defence stats below. When it is not None, it also
		/// turns on its own trigger-count check.
		/// </summary>
		[SerializeField]
		private SecondaryType m_Secondary;

		[SerializeField]
		private Discipline m_Discipline;

		[SerializeField]
		private bool m_Stars;

		[SerializeField]
		private bool m_Owned;

		#endregion

		#region Properties

		public override QuestType Type
		{
			get { return QuestType.Basic; }
		}
		
		#endregion

		#region Public Methods

		public override RequirementStatus Update(object trackerObj)
		{
			// Every checked value is summed even though each is compared with Max on its own. For
			// example, with damage 40 and triggers 3 enabled, the count is 43.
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
					// Only the value Highest picks from the per-fighter belt counts is used. If
					// fighters hold 2 and 5 belts and Max is 4, the check passes and 5 is added.
					var trainingCounts = GameState.User.Fighters.Extract(f => f.Training.GetBeltCount(m_Belt));
					var highest = trainingCounts.Highest();
					if(highest < this.Max)
						success = false;
					
					count += highest;
				}
				
				if(m_Won)
				{
					bool won = Singleton<CombatInfo>.Instance.JustWon;
					if(!won)
						success = false;
					
					count += won ? 1 : 0;
				}
				
				if(tracker.Stamp != null)
				{
					if(m_Damage)
					{
						int damage = tracker.Stamp.StatsBySecondaries.GetStat(SecondaryInfoType.DamageDealt, m_Secondary);
						if(damage < this.Max)
							success = false;
						
						count += damage;
					}
					
					if(m_Defended)
					{
						int defended = tracker.Stamp.StatsBySecondaries.GetStat(SecondaryInfoType.DamageDefended, m_Secondary);
						if(defended < this.Max)
							success = false;
						
						count += defended;
					}
					
					if(m_Secondary != SecondaryType.None)
					{
						int triggers = tracker.Stamp.StatsBySecondaries.GetStat(SecondaryInfoType.SecondaryTriggered, m_Secondary);
						if(triggers < this.Max)
							success = false;
						
						count += triggers;
					}
					
					if(m_Discipline != Discipline.None)
					{
						// Takes the used-skill list fetched with SecondaryType.None, keeps the
						// moves of the configured discipline, and compares that number with Max.
						int usedSkills = tracker.Stamp.StatsBySecondaries.GetUsedSkills(SecondaryType.None)
							.FindAll(s => s.Move.Discipline == m_Discipline).Count;
						if(usedSkills < this.Max)
							success = false;
						
						count += usedSkills;
					}
				}
				
				if(m_Stars)
				{
					var trainingCounts = GameState.User.Fighters.Extract(f => f.Training.GetStarCounts(3));
					var highest = trainingCounts.Highest();
					if(highest < this.Max)
						success = false;
					
					count += highest;
				}

				if(m_Owned)
				{
					var equipCounts = GameState.User.Fighters.Extract(f => f.Equipment.Count);
					var highest = equipCounts.Highest();
					if(highest < this.Max)
						success = false;
					
					count += highest;
				}
			}

			// If the argument is not a QuestTracker, every check is skipped and the result is
			// success with count 0.
			return new RequirementStatus(success, count, this.m_Set);
		}
		
		#endregion
	}
}

/*
 * Base for all quest requirements. It adds a location filter and a Set flag, which subclasses pass
 * into the status they return.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public abstract class QuestRequirement : Requirement
	{
	
		#region Serialized Fields
		
		[SerializeField]
		protected List<GameLocation> m_Locations;
		
		[SerializeField]
		protected bool m_Set;
		
		#endregion
		
		#region Properties
		
		public bool Set
		{
			get { return this.m_Set; }
		}

		public abstract QuestType Type { get; }
		
		#endregion

		#region Public Methods
		
		public override RequirementStatus Update(object tracker)
		{
			QuestTracker qTracker = tracker as QuestTracker;
			if(qTracker != null)
			{
				// A None entry lets the requirement apply anywhere. Otherwise the tracker's
				// location must be in the list.
				if(m_Locations.Contains(GameLocation.None))
					return new RequirementStatus(true, 0);
				
				if(m_Locations.Contains(qTracker.Location))
					return new RequirementStatus(true, 0);
				
				return new RequirementStatus(false, 0);
			}
			
			// A tracker of any other type passes with count 0 and Set false.
			return new RequirementStatus(true, 0);
		}
		
		#endregion
	}
}

/*
 * Base for serialized requirements. Each one holds a Max threshold and builds a RequirementStatus
 * from the tracker object passed to Update.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public abstract class Requirement : GameData
	{
		#region Serialized Fields
		
		[SerializeField]
		private double m_Max;
		
		#endregion
		
		#region Properties
		
		public double Max
		{
			get { return this.m_Max; }
		}
		
		#endregion

		#region Public Methods
		
		public abstract RequirementStatus Update(object tracker);
		
		#endregion
	}
}

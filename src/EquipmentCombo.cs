/*
 * Decides which equipment layers to hide when a full set of equipment types is worn on a listed
 * body type.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EquipmentCombo
{
	#region Fields

	[SerializeField]
	private List<EquipmentType> m_Set;

	[SerializeField]
	private List<EquipmentType> m_LayersToHide;

	[SerializeField]
	private List<string> m_BodyTypes;

	#endregion

	#region Methods

	/// <summary>
	/// Counts equipped items whose type is in the set, and only on listed bodies. For example, a
	/// two-type set with both worn gives 2 and returns the stored hide list itself. An empty set
	/// matches with a count of 0.
	/// </summary>
	public List<EquipmentType> Check ( List<BrowseableVariant> equipped, string body )
	{
		int count = 0;
		for ( int i = 0; i < equipped.Count; i++ )
		{
			if ( m_BodyTypes.Contains ( body ) )
			{
				if ( m_Set.Contains ( equipped[i].Equipment.Type ) )
				{
					count++;
				}
			}
		}

		if ( count == m_Set.Count )
			return m_LayersToHide;
		
		return new List<EquipmentType>();
	}

	#endregion
}

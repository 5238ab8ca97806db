/*
 * Checks what the fighter is wearing, read from a SponsorTracker's customisation state, as a gate
 * on sponsor progress.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

[System.Serializable]
public class SponsorProductRequirement : Requirement
{
	#region Fields

	[SerializeField]
	private string m_EquipmentId;

	[SerializeField]
	private Brand m_Brand;

	#endregion

	#region Methods

	public string TestMessage ()
	{
		if ( m_EquipmentId != string.Empty || m_Brand != Brand.None )
		{
			// A brand with Max 3 gives " wearing", the brand and " x3"; an equipment id is then
			// appended with no separator.
			var message = " wearing ";
			if ( m_Brand != Brand.None )
			{
				message += m_Brand + " x" + Max;
			}
			
			if ( m_EquipmentId != string.Empty )
			{
				message += m_EquipmentId;
			}

			return message;
		}

		return string.Empty;
	}

	public override RequirementStatus Update ( object tracker )
	{
		var combat = tracker as SponsorTracker;

		if ( combat != null )
		{
			// A brand check takes precedence over an equipment id: it needs Max above zero and at
			// least Max current items of that brand. With no criteria set the check passes, and
			// any argument that is not a tracker fails.
			if ( m_Brand != Brand.None && Max > 0 )
			{
				var items = combat.Customise.GetCurrentItems();
				var branded = items.FindAll( v => v.Product.Brand == m_Brand );

				return new RequirementStatus( branded.Count >= Max, 0d );
			}

			if ( !string.IsNullOrEmpty( m_EquipmentId ) )
			{
				var items = combat.Customise.GetCurrentItems();
				var equipped = items.Exists ( v => v.Id == m_EquipmentId );

				return new RequirementStatus( equipped, 0d );
			}

			return new RequirementStatus( true, 0d );
		}
		return new RequirementStatus ( false, 0d );
	}

	#endregion
}

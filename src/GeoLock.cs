/*
 * Restricts by location: an empty stored location passes every location, and otherwise only an
 * exact string match passes.
 */
using UnityEngine;

[System.Serializable]
public class GeoLock 
{
	#region Fields

	[SerializeField]
	private string m_Location;

	#endregion

	#region Methods

	public bool IsValid ( string location )
	{
		if ( m_Location == string.Empty )
			return true;

		return m_Location == location;
	}

	#endregion
}

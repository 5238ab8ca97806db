/*
 * Gates a product on the fighter's level, and treats it as unlocked whenever no fighter is loaded.
 */
using UnityEngine;

[System.Serializable]
public class ProductRequirement 
{
	#region Fields

	[SerializeField]
	private int m_Level;

	#endregion

	#region Methods

	public bool IsUnlocked ()
	{
		if ( GameState.Fighter != null )
		{
			return GameState.Fighter.State.Level >= m_Level;
		}

		return true;
	}

	#endregion
}

/*
 * Holds a body type's list of allowed head types and finds one of them by id through the FindById
 * list helper.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BodyType : GameData
{
	#region Fields

	[SerializeField]
	private List<HeadType> m_Heads;

	#endregion

	#region Properties

	public List<HeadType> Heads { get { return m_Heads; } }

	#endregion

	#region Methods

	public HeadType GetHead ( string id )
	{
		return m_Heads.FindById ( id );
	}

	#endregion
}

/*
 * Keeps separate combat and sparring commentary lists and returns a new list holding the entries
 * of one type from whichever list the flag picks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AudioData : ScriptableObject
{
	[SerializeField] private List< CommentaryInfo > m_Combat;
	[SerializeField] private List< CommentaryInfo > m_Sparring;

	public List< CommentaryInfo > GetCommentaryByType( CommType type, bool combat )
	{
		var commentary = new List< CommentaryInfo >();

		if ( combat )
		{
			commentary.AddRange(m_Combat.FindAll( obj => obj.Type == type ));
		}
		else
		{
			commentary.AddRange(m_Sparring.FindAll( obj => obj.Type == type ));
		}

		return commentary;
	}
}

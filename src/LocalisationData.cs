/*
 * ScriptableObject asset whose only content is the Translator that Localiser reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalisationData : ScriptableObject
{
	[SerializeField]
	private Translator m_Translator;

	public Translator Translator
	{
		get
		{
			return m_Translator;
		}
	}
}

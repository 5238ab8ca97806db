/*
 * A ScriptableObject asset holding the Translator that Localiser reads its strings from.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
	public class LocalisationData : ScriptableObject 
	{
		[SerializeField]
		private Translator m_Translator;

		public Translator Translator { get { return m_Translator; } }
	}

}

/*
 * Localiser is a singleton that turns localisation keys into strings for the chosen language.
 * Initialise must run before Localise, because Localise reads the stored data immediately.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {

	public class Localiser : Singleton<Localiser>
	{
		private LocalisationData m_Localisation;
		private LanguageType m_Language;

		public void Initialise(LanguageType language, LocalisationData data)
		{
			m_Localisation = data;
			m_Language = language;
		}

		public string Localise(string key, params object[] args)
		{
			var language = m_Localisation.Translator [m_Language];

			if (language.ContainsKey (key)) 
			{
				args = CreateArgs (args);

				return string.Format (language [key], args);
			} 

			Debug.LogWarning("Could not find: " + key + " in localiser\n");

			// A missing key falls back to part of the key itself. For example, quest-name gives
			// name, while quest-name-que1 has three parts and is returned whole.
			var split = key.Split ('-');

			if (split.Length == 2) return split[1];
			if (split.Length == 1) return split[0];

			return key;
		}

		private static object[] CreateArgs(object[] args)
		{
			// Arguments are padded to ten slots so that format strings using {0} to {9} still
			// format when fewer arguments are passed. More than ten arguments throws
			// IndexOutOfRangeException.
			var arr = new object[10];

			for (int i = 0; i < args.Length; i++) 
			{
				arr [i] = args [i];
			}

			return arr;
		}
    }
}

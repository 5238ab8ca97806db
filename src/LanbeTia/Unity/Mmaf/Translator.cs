/*
 * Concrete serializable Maps: one from languages to string tables, and one from keys to text.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
	[Serializable]
	public class Translator : Map<LanguageType, Language> 
	{

	}

	[Serializable]
	public class Language : Map<string, string> { }

}

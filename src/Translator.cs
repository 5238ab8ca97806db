/*
 * Closed generic subclasses of Map so that Unity can serialize them. A Translator maps each
 * language to its Language table, and a Language maps text keys to format strings.
 */
using System;
using UnityEngine.UI;

[Serializable]
public class Translator : Map<LanguageType, Language>
{
}

[Serializable]
public class Language : Map<string, string>
{
}

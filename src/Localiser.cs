/*
 * Turns text keys into strings for the chosen language, filling in format arguments. Initialise
 * must run first, since Localise reads m_Localisation.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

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
        // The language table comes from the Map indexer, which logs an error and returns null when
        // the language is absent.
        var translation = m_Localisation.Translator[m_Language];

        if (translation.ContainsKey(key))
        {
            args = CreateArgs(args);
            return string.Format(translation[key], args);
        }
        Debug.LogWarning("Could not find: " + key + " in localiser\n");

        // When a key is missing, its text is used as the result instead. "reward-summary" yields
        // "summary", while "skill-unlock-abc" has three parts and is returned whole.
        var parts = key.Split('-');

        if (parts.Length == 2)
            return parts[1];
        if (parts.Length == 1)
            return parts[0];

        return key;
    }

    static object[] CreateArgs(object[] args)
    {
        // Padding to ten slots lets a translation use placeholders up to {9} even when fewer
        // arguments are passed. Unfilled slots are null.
        var new_args = new object[10];

        for (int i = 0; i < args.Length; i++)
            new_args[i] = args[i];

        return new_args;
    }
}

/*
 * A skill's secondary effect: a SecondaryType plus two numbers. Those numbers feed the localised
 * short and long summaries. Used lists the effect types left after removing five of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SecondaryEffect
{
    [SerializeField]
    private SecondaryType m_Attribute;
    [SerializeField]
    private double m_Value1;
    [SerializeField]
    private double m_Value2;

    public string Name
    {
        get
        {
            return Attribute.ToLocalisedTitle();
        }
    }
    public SecondaryType Attribute
    {
        get
        {
            return m_Attribute;
        }
    }
    public double Value1
    {
        get
        {
            return m_Value1;
        }
    }
    public double Value2
    {
        get
        {
            return m_Value2;
        }
    }

    public string GetShortSummary()
    {
        var display_args = GetDisplayArgs();
        return Attribute.ToShortLocalisedString(display_args.A, display_args.B);
    }
    public string GetLongSummary()
    {
        var display_args = GetDisplayArgs();
        return Attribute.ToLongLocalisedString(display_args.A, display_args.B);
    }

    /// <summary>
    /// For Takedown, Transition and Standup, Value1 holds a CagePosition number that is cast to int
    /// and then localised. A Value1 of 2.7 truncates to position 2. All other types pass both
    /// doubles through unchanged.
    /// </summary>
    private Tuple<object, object> GetDisplayArgs()
    {
        if (m_Attribute == SecondaryType.Takedown
            || m_Attribute == SecondaryType.Transition
            || m_Attribute == SecondaryType.Standup)
        {
            var position = ((CagePosition)(int)m_Value1).ToLocalisedString();
            return new Tuple<object, object>(position, m_Value2);
        }
        return new Tuple<object, object>(m_Value1, m_Value2);
    }

    /// <summary>
    /// Returns every value from Utilities.GetValues except Overload, Stamina, Transition, CleanHit
    /// and DefenseTransition.
    /// </summary>
    public static List<SecondaryType> Used()
    {
        var used = Utilities.GetValues<SecondaryType>();

        used.Remove(SecondaryType.Overload);
        used.Remove(SecondaryType.Stamina);
        used.Remove(SecondaryType.Transition);
        used.Remove(SecondaryType.CleanHit);
        used.Remove(SecondaryType.DefenseTransition);

        return used;
    }
}

/*
 * Holds the effects a fighter receives in combat: overload, stun, stamina and counter amounts, a
 * cage position, knockout and submission flags, and a weakness flag and hit count for each body
 * part in the static Weaknesses list. Effects are built in small pieces and merged with Combine.
 * Turn-based amounts are cleared with ClearTurnBasedEffects, and stamina separately with
 * ClearStamina.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ResultEffects
{
    /// <summary>
    /// Only these parts get dictionary entries, so the weakness getters and setters throw
    /// KeyNotFoundException for any other BodyPart.
    /// </summary>
    public static readonly List<BodyPart> Weaknesses = new List<BodyPart> { BodyPart.Head, BodyPart.Torso, BodyPart.Leg };

    private Dictionary<BodyPart, bool> m_Weaknesses;
    private Dictionary<BodyPart, int> m_WeaknessCounts;

    public ResultEffects()
    {
        Overload = 0;
        Stun = 0;
        Stamina = 0;
        Position = CagePosition.None;
        Counter = 0;
        BeenKoed = false;
        BeenSubmit = false;
        KOAvailable = false;

        m_Weaknesses = new Dictionary<BodyPart, bool>(Weaknesses.Count);
        m_WeaknessCounts = new Dictionary<BodyPart, int>(Weaknesses.Count);
        for (int i = 0; i < Weaknesses.Count; i++)
        {
            m_Weaknesses.Add(Weaknesses[i], false);
            m_WeaknessCounts.Add(Weaknesses[i], 0);
        }
    }


    public int Overload { get; set; }
    public int Stun { get; set; }
    public int Stamina { get; set; }
    public CagePosition Position { get; private set; }
    public int Counter { get; set; }
    public bool BeenKoed { get; set; }
    public bool BeenSubmit { get; set; }
    public bool KOAvailable { get; set; }
    public bool KOSuccess { get; set; }

    /// <summary>
    /// Amounts are added together. A position replaces the current one only when it is not None.
    /// BeenKoed, BeenSubmit and the weakness flags stay true once set. KOAvailable and KOSuccess
    /// are copied outright, so merging a default ResultEffects sets both to false. Weakness counts
    /// are not merged.
    /// </summary>
    public void Combine(ResultEffects addedEffects)
    {
        Overload += addedEffects.Overload;
        Stun += addedEffects.Stun;
        Stamina += addedEffects.Stamina;

        if (addedEffects.Position != CagePosition.None)
        {
            Position = addedEffects.Position;
        }
        Counter += addedEffects.Counter;
        if (!BeenKoed)
        {
            BeenKoed = addedEffects.BeenKoed;
        }
        if (!BeenSubmit)
        {
            BeenSubmit = addedEffects.BeenSubmit;
        }
        KOAvailable = addedEffects.KOAvailable;
        KOSuccess = addedEffects.KOSuccess;

        var keys = addedEffects.m_Weaknesses.Keys.ToList();
        for (int i = 0; i < keys.Count; i++)
        {
            if (!m_Weaknesses[keys[i]])
            {
                m_Weaknesses[keys[i]] = addedEffects.m_Weaknesses[keys[i]];
            }
        }
    }

    /// <summary>
    /// A skill with a Submission secondary sets BeenSubmit; any other skill sets BeenKoed.
    /// </summary>
    public void ApplyKO(Skill skill)
    {
        if (skill.HasSecondary(SecondaryType.Submission))
        {
            BeenSubmit = true;
        }
        else
        {
            BeenKoed = true;
        }
    }

    /// <summary>
    /// Stamina is kept here and only cleared by ClearStamina.
    /// </summary>
    public void ClearTurnBasedEffects()
    {
        Overload = 0;
        Stun = 0;
        Counter = 0;
    }

    public void ClearStamina()
    {
        Stamina = 0;
    }

    public bool GetWeakness(BodyPart part)
    {
        return m_Weaknesses[part];
    }

    public List<BodyPart> GetWeaknesses()
    {
        var parts = new List<BodyPart>();
        foreach (var key in m_Weaknesses.Keys)
        {
            if (m_Weaknesses[key])
            {
                parts.Add(key);
            }
        }

        return parts;
    }

    /// <summary>
    /// Counts flagged parts, from 0 to 3, whereas the overload taking a part returns how many times
    /// that part was set.
    /// </summary>
    public int GetWeaknessCount()
    {
        int total = 0;
        for (int i = 0; i < Weaknesses.Count; i++)
        {
            if (m_Weaknesses[Weaknesses[i]])
            {
                total++;
            }
        }

        return total;
    }

    public int GetWeaknessCount(BodyPart part)
    {
        return m_WeaknessCounts[part];
    }

    /// <summary>
    /// The count rises on every call, even when state is false.
    /// </summary>
    public void SetWeakness(BodyPart part, bool state)
    {
        m_Weaknesses[part] = state;
        m_WeaknessCounts[part]++;
    }

    public bool HasWeakness()
    {
        foreach (var weakness in m_Weaknesses.Values)
        {
            if (weakness)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Clears both the flags and the counts, unlike SetWeakness with false, which still adds to the
    /// count.
    /// </summary>
    public void HealAllWeaknesses()
    {
        m_Weaknesses[BodyPart.Head] = false;
        m_Weaknesses[BodyPart.Torso] = false;
        m_Weaknesses[BodyPart.Leg] = false;
        m_WeaknessCounts[BodyPart.Head] = 0;
        m_WeaknessCounts[BodyPart.Torso] = 0;
        m_WeaknessCounts[BodyPart.Leg] = 0;
    }

    public void SetPosition(CagePosition pos)
    {
        Position = pos;
    }
}

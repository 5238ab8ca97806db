/*
 * Scores one skill against the opponent's skills for the AI. AiSkillHolder.SetSkills pairs the
 * skill with each opponent skill alone, with all of them together when there are two or three, and
 * with none when the skill is an offence. Each pairing becomes an AiResultHolder, and SetSkills
 * evaluates them all straight away. Each AiResultHolder averages a best-case and a worst-case
 * result. The holder then folds these into averages, highs, win and trigger rates. SetSkills adds
 * onto its list and sums without clearing them, so one call per holder.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

public class AiSkillHolder
{
    private Skill m_Skill;
    private List<Skill> m_OppSkills;
    private List<AiResultHolder> m_Results;

    public AiSkillHolder()
    {
        m_Results = new List<AiResultHolder>();

        AvgRemaining = 0;
        AvgDamage = 0;
        Wins = 0;
        WinChance = 0;

        HighestRemaining = 0;
        HighestDamage = 0;

        TotalDamage = 0;
        SecondaryChance = 0;
    }

    public Skill Skill
    {
        get { return m_Skill; }
    }

    public List<Skill> OppSkills
    {
        get { return m_OppSkills; }
    }

    public List<AiResultHolder> Results
    {
        get { return m_Results; }
    }

    public double AvgRemaining { get; private set; }
    public double AvgDamage { get; private set; }

    public int Wins { get; private set; }
    public double WinChance { get; private set; }

    public int HighestRemaining { get; private set; }
    public double HighestDamage { get; private set; }

    public int TotalDamage { get; private set; }

    public bool IsFreeHit { get; private set; }

    public double SecondaryChance { get; private set; }

    public void SetSkills(Skill skill, List<Skill> oppSkills)
    {
        m_Skill = skill;
        m_OppSkills = oppSkills;

        // With three opponent skills this gives three single results, then one triple, plus one
        // empty result for an offence skill: five in all. Pairs are built only when there are
        // exactly two skills.
        for (var i = 0; i < m_OppSkills.Count; i++)
        {
            var r_Holder = new AiResultHolder();
            r_Holder.SetSkills(m_Skill, new List<Skill> {m_OppSkills[i]});
            m_Results.Add(r_Holder);
        }

        if (m_OppSkills.Count == 2)
        {
            var r_Holder = new AiResultHolder();
            r_Holder.SetSkills(m_Skill, new List<Skill> {m_OppSkills[0], m_OppSkills[1]});
            m_Results.Add(r_Holder);
        }

        if (m_OppSkills.Count == 3)
        {
            var r_Holder = new AiResultHolder();
            r_Holder.SetSkills(m_Skill, new List<Skill> {m_OppSkills[0], m_OppSkills[1], m_OppSkills[2]});
            m_Results.Add(r_Holder);
        }

        if (skill.Move.Category == Category.Offence)
        {
            var r_Holder = new AiResultHolder();
            r_Holder.SetSkills(m_Skill, new List<Skill>());
            m_Results.Add(r_Holder);
        }

        // Every result must be evaluated before the sums below read its stats.
        m_Results.ForEach(delegate(AiResultHolder r) { r.Evaluate(); });

        m_Results.ForEach(delegate(AiResultHolder r) { AvgRemaining += r.AvgRemaining; });
        // When there are no results, for example a defence skill with no opp skills, the averages
        // stay 0.
        AvgRemaining /= Math.Max(1, m_Results.Count);

        m_Results.ForEach(delegate(AiResultHolder r) { AvgDamage += r.AvgDamage; });
        AvgDamage /= Math.Max(1, m_Results.Count);

        m_Results.ForEach(delegate(AiResultHolder r) { Wins += r.Wins; });

        // Each result counts up to two wins, one for its best case and one for its worst. So 6
        // wins over 5 results gives 6 / 10 = 0.6.
        WinChance = Wins/(double) (Math.Max(1, m_Results.Count)*2d);


        // True only for an offence skill with no opponent skills, whose one result is the empty
        // pairing.
        IsFreeHit = m_Results.Count == 1 && m_OppSkills.Count == 0;

        m_Results.ForEach(delegate(AiResultHolder r)
        {
            if (r.HighestRemaining >= HighestRemaining)
            {
                HighestRemaining = r.HighestRemaining;
            }

            // HighestDamage starts at 0. Offence keeps the lower value and defence keeps the
            // higher.
            if (m_Skill.Move.Category == Category.Offence)
            {
                if (r.AvgDamage <= HighestDamage)
                {
                    HighestDamage = r.AvgDamage;
                }
            }
            else if (m_Skill.Move.Category == Category.Defence)
            {
                if (r.AvgDamage >= HighestDamage)
                {
                    HighestDamage = r.AvgDamage;
                }
            }
        });

        // Reads the opponent skills directly, not the results: the offence ones' values plus their
        // secondary bonus.
        oppSkills.ForEach(delegate(Skill o)
        {
            if (o.Move.Category == Category.Offence)
            {
                var dmg = o.Value + GetAddedSecondaryDamage(o);
                TotalDamage += dmg;
            }
        });

        double triggered = 0;
        m_Results.ForEach(delegate(AiResultHolder r) { triggered += r.MySecondaryTriggers; });
        // Like WinChance, each result gives up to two triggers. For example, 3 triggers over 4
        // results gives 3 / 8 = 0.375.
        SecondaryChance = triggered/(Math.Max(1, m_Results.Count)*2);
    }

    /// <summary>
    /// Critical adds Value2, cut to a whole number. Combo adds Value times Value1, so 10 with
    /// Value1 of 2 adds 20. Any other secondary adds nothing.
    /// </summary>
    private int GetAddedSecondaryDamage(Skill skill)
    {
        switch (skill.Secondary.Attribute)
        {
            case SecondaryType.Critical:
                return (int) skill.Secondary.Value2;

            case SecondaryType.Combo:
                return skill.Value*(int) skill.Secondary.Value1;

            default:
                return 0;
        }
    }
}

/// <summary>
/// SetSkills must come before Evaluate, because the best and worst cases are made there.
/// </summary>
public class AiResultHolder
{
    private Skill m_Skill;
    private List<Skill> m_OppSkill;
    private AiBestResult m_BestCase;
    private AiWorstResult m_WorstCase;

    public AiResultHolder()
    {
    }

    public Skill Skill
    {
        get { return m_Skill; }
    }

    public List<Skill> OppSkill
    {
        get { return m_OppSkill; }
    }

    public AiBestResult Best
    {
        get { return m_BestCase; }
    }

    public AiWorstResult Worst
    {
        get { return m_WorstCase; }
    }

    public double AvgRemaining { get; private set; }
    public double AvgDamage { get; private set; }

    public int HighestRemaining { get; private set; }
    public int Wins { get; private set; }

    public int MySecondaryTriggers { get; private set; }

    public void SetSkills(Skill skill, List<Skill> opp)
    {
        m_Skill = skill;
        m_OppSkill = opp;

        m_BestCase = new AiBestResult(m_Skill, m_OppSkill);
        m_WorstCase = new AiWorstResult(m_Skill, m_OppSkill);

        // CalculateStats adds wins and triggers onto these zeros. They stay within 0 to 2 only for
        // one Evaluate per SetSkills.
        Wins = 0;
        AvgDamage = 0;
        AvgRemaining = 0;
        HighestRemaining = 0;
        MySecondaryTriggers = 0;
    }

    public void Evaluate()
    {
        m_BestCase.Evaluate();
        m_WorstCase.Evaluate();

        CalculateStats();
    }

    private void CalculateStats()
    {
        // The mean of the two cases: remaining values of 40 and 20 give 30.
        AvgRemaining = m_BestCase.Remaining;
        AvgRemaining += m_WorstCase.Remaining;
        AvgRemaining *= 0.5;

        AvgDamage = m_BestCase.Damage;
        AvgDamage += m_WorstCase.Damage;
        AvgDamage *= 0.5;

        if (m_BestCase.Won)
        {
            Wins++;
        }

        if (m_WorstCase.Won)
        {
            Wins++;
        }

        // The larger remaining value of the two cases. It is never below the starting 0.
        if (m_BestCase.Remaining >= HighestRemaining)
        {
            HighestRemaining = m_BestCase.Remaining;
        }

        if (m_WorstCase.Remaining >= HighestRemaining)
        {
            HighestRemaining = m_WorstCase.Remaining;
        }

        // Counts how many of the two cases set off the skill's own secondary, from 0 to 2.
        if (m_BestCase.MySecondary.Triggered)
        {
            MySecondaryTriggers++;
        }

        if (m_WorstCase.MySecondary.Triggered)
        {
            MySecondaryTriggers++;
        }
    }
}

/*
 * Sets the thresholds and timer range for the easier thoughtful opponent. It also decides how that
 * opponent scores and picks a single skill. WeightSkills wraps both sides' filtered skills in
 * weight holders, and LinkMoves connects them. GetChoice then turns each of its own holders' links
 * into a choice weight, sometimes nudges cheap or secondary-effect skills, and keeps one skill in
 * m_Chosen.
 */
using System.Collections.Generic;
using UnityEngine;

public class EasyThoughtfulAi : ThoughtfulAi
{
    public override float KOSubHealthPercent
    {
        get
        {
            return 50f;
        }
    }

    public override float BeforePercent
    {
        get
        {
            return 85f;
        }
    }

    public override float AfterPercent
    {
        get
        {
            return 25f;
        }
    }

    protected override float TimerMin
    {
        get
        {
            return 0.25f;
        }
    }

    protected override float TimerMax
    {
        get
        {
            return 0.30f;
        }
    }

    protected override void WeightSkills(List<Skill> myFiltered, List<Skill> oppFiltered)
    {
        m_MyHolders = new List<SkillWeightHolder>();
        for (int i = 0; i < myFiltered.Count; i++)
        {
            m_MyHolders.Add(new SkillWeightHolder(myFiltered[i], myFiltered[i].CalculateWeight(m_Weights, true, false)));
        }

        m_OpponentHolders = new List<SkillWeightHolder>();
        for (int i = 0; i < oppFiltered.Count; i++)
        {
            var weight = oppFiltered[i].CalculateWeight(m_Weights, true, false);
            if (oppFiltered[i].HasSecondary())
            {
                // Opponent skills with any secondary effect count as 0.5 heavier in the link
                // comparisons.
                weight += 0.5;
            }
            m_OpponentHolders.Add(new SkillWeightHolder(oppFiltered[i], weight));
        }

        LinkMoves();
    }

    protected override void GetChoice(List<Skill> oppFiltered)
    {
        for (int i = 0; i < m_MyHolders.Count; i++)
        {
            // On offence, each link adds the skill's margin over that opponent skill. Example:
            // weight 1.0 linked to 0.6 and 0.8 gives 0.4 + 0.2 = 0.6.
            var linkedWeights = 0d;
            if (m_MyHolders[i].Linked.Count == 0)
            {
                linkedWeights = m_MyHolders[i].Weight;
            }
            for (int j = 0; j < m_MyHolders[i].Linked.Count; j++)
            {
                if (State == Category.Offence)
                {
                    linkedWeights += m_MyHolders[i].Weight - m_MyHolders[i].Linked[j].Weight;
                }
                else
                {
                    linkedWeights += m_MyHolders[i].Linked[j].Weight;
                }
            }

            if (State == Category.Defence)
            {
                // The Linked count here is taken as at least one, so an unlinked skill's weight becomes
                // its own weight minus itself, which is 0.
                linkedWeights = linkedWeights / Mathf.Max(1, m_MyHolders[i].Linked.Count) - m_MyHolders[i].Weight;
            }

            m_MyHolders[i].SetChoiceWeight(linkedWeights);
        }

        // In about half of turns, GetRandom(0, 3) picks the nudge. A result of 0 moves the
        // lowest-stamina skill by 0.1, 1 moves skills that have secondaries, and 2 does both.
        if (Utilities.GetRandomBool())
        {
            int case2 = Utilities.GetRandom(0, 3);

            if (case2 == 0 || case2 == 2)
            {
                if (m_MyHolders.Count > 0)
                {
                    var lowest = m_MyHolders[0];
                    // On a stamina tie the earliest holder is kept, because the comparison is
                    // strict.
                    for (int i = 0; i < m_MyHolders.Count; i++)
                    {
                        if (m_MyHolders[i].Skill.Stamina < lowest.Skill.Stamina)
                        {
                            lowest = m_MyHolders[i];
                        }
                    }

                    if (State == Category.Offence)
                    {
                        lowest.SetChoiceWeight(lowest.ChoiceWeight + 0.1);
                    }
                    else
                    {
                        lowest.SetChoiceWeight(lowest.ChoiceWeight - 0.1);
                    }
                }
            }

            if (case2 >= 1)
            {
                for (int i = 0; i < m_MyHolders.Count; i++)
                {
                    if (m_MyHolders[i].Skill.HasSecondary())
                    {
                        if (State == Category.Offence)
                        {
                            m_MyHolders[i].SetChoiceWeight(m_MyHolders[i].ChoiceWeight + 0.1);
                        }
                        else
                        {
                            m_MyHolders[i].SetChoiceWeight(m_MyHolders[i].ChoiceWeight - 0.1);
                        }
                    }
                }
            }
        }

        if (m_MyHolders.Count > 0)
        {
            if (State == Category.Offence)
            {
                // Offence keeps the highest choice weight. Defence sorts by absolute value,
                // largest first, and keeps the last holder, which is the one closest to zero.
                m_MyHolders.Sort((SkillWeightHolder x, SkillWeightHolder y) => y.ChoiceWeight.CompareTo(x.ChoiceWeight));
                m_Chosen = new List<Skill>
                {
                    m_MyHolders[0].Skill
                };
            }
            else
            {
                m_MyHolders.Sort((SkillWeightHolder x, SkillWeightHolder y) => Mathf.Abs((float)y.ChoiceWeight).CompareTo(Mathf.Abs((float)x.ChoiceWeight)));
                m_Chosen = new List<Skill>
                {
                    m_MyHolders[m_MyHolders.Count - 1].Skill
                };
            }
        }
    }
}

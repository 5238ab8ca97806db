/*
 * Easy variant of the thoughtful AI: it sets fixed threshold and timer values, weights its own and
 * the opponent's filtered skills, and picks one skill. The pick comes from how each of its skills
 * compares with the holders in its Linked list. WeightSkills fills both holder lists and then
 * calls LinkMoves. GetChoice reads those links, may add a random 0.1 nudge, and sets m_Chosen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class EasyThoughtfulAi : ThoughtfulAi
    {
        public override float KOSubHealthPercent { get { return 50; } }
        public override float BeforePercent { get { return 85; } }
        public override float AfterPercent { get { return 25; } }
        protected override float TimerMin { get { return 0.25f; } }
        protected override float TimerMax { get { return 0.3f; } }

        public EasyThoughtfulAi() : base()
        {
        }

        protected override void WeightSkills(List<Skill> myFiltered, List<Skill> oppFiltered)
        {
            m_MyHolders = new List<SkillWeightHolder>();
            for (int i = 0; i < myFiltered.Count; i++)
                m_MyHolders.Add(new SkillWeightHolder(myFiltered[i], myFiltered[i].CalculateWeight(m_Weights, true, false)));

            m_OpponentHolders = new List<SkillWeightHolder>();
            for (int i = 0; i < oppFiltered.Count; i++)
            {
                // Opponent skills with any secondary get 0.5 extra weight.
                double weight = oppFiltered[i].CalculateWeight(m_Weights, true, false);
                if (oppFiltered[i].HasSecondary())
                    weight += 0.5;
                m_OpponentHolders.Add(new SkillWeightHolder(oppFiltered[i], weight));
            }
            LinkMoves();
        }

        protected override void GetChoice(List<Skill> oppFiltered)
        {
            for (int i = 0; i < m_MyHolders.Count; i++)
            {
                double weightSum = 0;
                // With no linked moves, the skill's own weight is its choice weight. In defence it
                // takes the link count as one, so the score is its weight less itself, 0.
                if (m_MyHolders[i].Linked.Count == 0)
                    weightSum = m_MyHolders[i].Weight;

                // Offence adds its margin over each linked move: weight 3 linked to 1 and 2 scores
                // (3-1)+(3-2)=3. Defence sums the linked weights and, below, averages them less
                // its own weight: linked 1 and 2 with weight 3 scores 1.5-3=-1.5.
                for (int j = 0; j < m_MyHolders[i].Linked.Count; j++)
                {
                    if (State == Category.Offence)
                        weightSum += m_MyHolders[i].Weight - m_MyHolders[i].Linked[j].Weight;
                    else
                        weightSum += m_MyHolders[i].Linked[j].Weight;
                }
                if (State == Category.Defence)
                    weightSum = weightSum / Mathf.Max(1, m_MyHolders[i].Linked.Count) - m_MyHolders[i].Weight;
                m_MyHolders[i].SetChoiceWeight(weightSum);
            }
            // When GetRandomBool is true, a roll of 0 or 2 nudges the lowest-stamina skill (the
            // first of equals). A roll of 1 or 2 nudges every skill with a secondary, so a roll of
            // 2 does both. Offence adds 0.1 and defence subtracts it.
            if (Utilities.GetRandomBool())
            {
                int random = Utilities.GetRandom(0, 3);
                if (random == 0 || random == 2)
                {
                    if (m_MyHolders.Count > 0)
                    {
                        SkillWeightHolder holder = m_MyHolders[0];
                        for (int i = 0; i < m_MyHolders.Count; i++)
                        {
                            if (m_MyHolders[i].Skill.Stamina < holder.Skill.Stamina)
                                holder = m_MyHolders[i];
                        }
                        if (State == Category.Offence)
                            holder.SetChoiceWeight(holder.ChoiceWeight + 0.1);
                        else
                            holder.SetChoiceWeight(holder.ChoiceWeight - 0.1);
                    }
                }
                if (random >= 1)
                {
                    for (int j = 0; j < m_MyHolders.Count; j++)
                    {
                        if (m_MyHolders[j].Skill.HasSecondary())
                        {
                            if (State == Category.Offence)
                                m_MyHolders[j].SetChoiceWeight(m_MyHolders[j].ChoiceWeight + 0.1);
                            else
                                m_MyHolders[j].SetChoiceWeight(m_MyHolders[j].ChoiceWeight - 0.1);
                        }
                    }
                }
            }
            if (m_MyHolders.Count > 0)
            {
                // Offence takes the highest choice weight. Defence sorts by absolute value,
                // largest first, and takes the last, which is the score closest to zero. With no
                // holders, m_Chosen is left as it was.
                if (State == Category.Offence)
                {
                    m_MyHolders.Sort((x, y) => y.ChoiceWeight.CompareTo(x.ChoiceWeight));
                    m_Chosen = new List<Skill> { m_MyHolders[0].Skill };
                }
                else
                {
                    m_MyHolders.Sort((x, y) => Mathf.Abs((float)y.ChoiceWeight).CompareTo(Mathf.Abs((float)x.ChoiceWeight)));
                    m_Chosen = new List<Skill> { m_MyHolders[m_MyHolders.Count - 1].Skill };
                }
            }
        }
    }
}

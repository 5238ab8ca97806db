/*
 * Base for computer opponents. ChooseMoves resets the per-round lists and builds a hand for the
 * opponent's chosen cards. When AI info is set, it also wraps each skill list from the
 * GetPermutations extension that fits our stamina as a HandPermutation. It then runs the
 * ChooseStrat hook and returns m_Chosen. The hook is empty here, so subclasses fill m_Chosen, for
 * example through Pick over m_Hands after CheckAdvantages has applied the info's priorities.
 */
using LanbeTia.Unity.Json;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class ComputerAi : CombatAi
    {
        public List<HandPermutation> m_Hands;
        public List<Skill> m_Chosen;
        public int BaseRand = 5;

        protected HandPermutation m_OpponentHand;
        protected List<Skill> m_Filtered;
        protected AiType m_Difficulty;
        protected AiInfo m_Info;

        public enum Params
        {
            Efficency,
            BestBlock,
            TakeHit,
            MaxDamage,
            AverageDamage,
            MinDamage,
            AllStamina,
            SomeStamina,
            LittleStamina,
            Rand,
            Bluff
        }

        public ComputerAi()
        {
            m_Hands = new List<HandPermutation>();
            m_Chosen = new List<Skill>();
            SetDifficulty(AiType.Medium);
        }

        public void SetAiInfo(AiInfo info)
        {
            m_Info = info;
        }

        public void SetDifficulty(AiType difficulty)
        {
            m_Difficulty = difficulty;
        }

        /// <summary>
        /// With m_Info null, m_Hands stays empty and the opponent hand is left uninitialised.
        /// </summary>
        public virtual List<Skill> ChooseMoves()
        {
            m_Hands = new List<HandPermutation>();
            m_Chosen = new List<Skill>();
            m_Filtered = this.Skills.Clone();
            m_OpponentHand = new HandPermutation();

            if (m_Info != null)
            {
                m_OpponentHand.Initialise(this.OpponentAi.Chosen, this.OpponentAi.Fighter.Stamina, this.State, m_Info);
                m_Hands = GetPermutations(Skills, m_Fighter.Stamina, State, m_Info);
            }

            ChooseStrat();

            return m_Chosen;
        }

        protected virtual void ChooseStrat()
        { }

        /// <summary>
        /// Draws an index from GetRandom(min, max); an index past the last hand is redrawn across
        /// the whole list, and when no hand matches the index the choice is an empty list.
        /// </summary>
        protected virtual void Pick(int min, int max)
        {
            int pos = Utilities.GetRandom(min, max);

            if (pos > (m_Hands.Count - 1))
            {
                pos = Utilities.GetRandom(0, m_Hands.Count - 1);
            }

            if (pos < (m_Hands.Count))
            {
                m_Chosen = m_Hands[pos].Skills;
            }
            else
            {
                m_Chosen = new List<Skill>();
            }
        }

        /// <summary>
        /// True when the summed stamina cost fits the available stamina; an empty list costs 0 and
        /// always fits. Example: costs 2 and 3 fit in 5 but not in 4.
        /// </summary>
        bool FilterByStamina(List<Skill> skills, int availableStamina)
        {
            int total = 0;
            for (int i = 0; i < skills.Count; i++)
            {
                total += skills[i].Stamina;
            }

            if (total <= availableStamina)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private List<HandPermutation> GetPermutations(List<Skill> skills, int stamina, Category state, AiInfo info)
        {
            List<HandPermutation> holder = new List<HandPermutation>();
            List<List<Skill>> perms = skills.GetPermutations();

            for (int i = 0; i < perms.Count; i++)
            {
                if (FilterByStamina(perms[i], stamina))
                {
                    HandPermutation hand = new HandPermutation();
                    hand.Initialise(perms[i], stamina, state, info);
                    holder.Add(hand);
                }
            }

            return holder;
        }

        /// <summary>
        /// Requires m_Info to be set. Discipline, target and value priorities apply only in attack;
        /// Id and secondary priorities apply in both states, each check being passed PriorityValue.
        /// </summary>
        protected void CheckAdvantages()
        {
            for (int i = 0; i < m_Hands.Count; i++)
            {
                if (State == Category.Offence)
                {
                    if (m_Info.PriorityDiscipline.Count > 0)
                    {
                        this.m_Hands[i].CheckForDiscipline(m_Info.PriorityDiscipline, m_Info.PriorityValue);
                    }

                    if (m_Info.PriorityTarget.Count > 0)
                    {
                        this.m_Hands[i].CheckForTarget(m_Info.PriorityTarget, m_Info.PriorityValue);
                    }

                    if (m_Info.PriorityValue > 0)
                    {
                        this.m_Hands[i].CheckValue(m_Info.PriorityValue, m_Info.PriorityValue);
                    }
                }

                if (m_Info.PriorityId.Count > 0)
                {
                    m_Hands[i].CheckForId(m_Info.PriorityId, m_Info.PriorityValue);
                }

                if (m_Info.PrioritySecondary.Count > 0)
                {
                    m_Hands[i].CheckForSecondary(m_Info.PrioritySecondary, m_Info.PriorityValue);
                }

            }
        }
    }

    /// <summary>
    /// Pairs a candidate card list with a weight that starts at 0; an empty list gets a random
    /// extra weight from GetRandom(0, 5).
    /// </summary>
    public class WeightedChoice
    {
        public WeightedChoice(List<Skill> skills)
        {
            this.Skills = skills;
            this.Weight = 0;

            if (this.Skills.Count == 0)
            {
                this.Weight += Utilities.GetRandom(0, 5);
            }
        }

        public List<Skill> Skills { get; set; }
        public int Weight { get; set; }
    }
}

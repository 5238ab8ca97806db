/*
 * Computer-controlled combatant built on CombatAi. ChooseMoves resets the working lists and wraps
 * the opponent's chosen skills as a scored hand. It then builds a HandPermutation for every
 * permutation of its own skills that it can afford, and calls ChooseStrat. The base ChooseStrat
 * does nothing; subclasses override it to rank m_Hands, for example with CheckAdvantages and the
 * AiFilter sorts, and to fill m_Chosen, often through Pick.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComputerAi : CombatAi
{   
    #region ENUMS
    public enum Params
    {
        Efficency = 0,
        BestBlock = 1,
        TakeHit = 2,
        MaxDamage = 3,
        AverageDamage = 4,
        MinDamage = 5,
        AllStamina = 6,
        SomeStamina = 7,
        LittleStamina = 8,
        Rand = 9,
        Bluff = 10,
    }
    #endregion

    #region OBJECTS
    public int BaseRand = 5;
    public List<HandPermutation> m_Hands;
    public List<Skill> m_Chosen;
    protected HandPermutation m_OpponentHand;
    protected List<Skill> m_Filtered;
    protected AiType m_Difficulty;
    protected AiInfo m_Info;
    #endregion

    public ComputerAi()
    {
        m_Hands = new List<HandPermutation>();
        m_Chosen = new List<Skill>();

        // Every new instance starts at Medium until SetDifficulty changes it.
        SetDifficulty(AiType.Medium);
    }

    #region LOGIC
    public void SetAiInfo(AiInfo info)
    {
        m_Info = info;
    }

    public void SetDifficulty(AiType difficulty)
    {
        m_Difficulty = difficulty;
    }

    public virtual List<Skill> ChooseMoves()
    {
        m_Hands = new List<HandPermutation>();
        m_Chosen = new List<Skill>();
        m_Filtered = Skills.Clone();
        m_OpponentHand = new HandPermutation();

        // Without SetAiInfo no hands are built, so m_Hands stays empty for ChooseStrat. With it,
        // the opponent and its Chosen list must already be set.
        if (m_Info != null)
        { 
            m_OpponentHand.Initialise(m_Opponent.Chosen, m_Opponent.Fighter.Stamina, State, m_Info);
            m_Hands = GetPermutations(Skills, m_Fighter.Stamina, State, m_Info);
        }

        ChooseStrat();

        return m_Chosen;
    }

    protected virtual void ChooseStrat()
    {

    }

    /// <summary>
    /// If the random index lands past the last hand, a second draw over the whole list replaces it.
    /// When m_Hands is empty the choice becomes a new empty list. On success m_Chosen refers to the
    /// hand's own Skills list.
    /// </summary>
    protected virtual void Pick(int min, int max)
    {
        int index = Utilities.GetRandom(min, max);
        if(index > m_Hands.Count - 1)
        {
            index = Utilities.GetRandom(0, m_Hands.Count - 1);
        }

        if(index < m_Hands.Count)
            m_Chosen = m_Hands[index].Skills;
        else
            m_Chosen = new List<Skill>();
    }

    /// <summary>
    /// Passes when the summed Stamina is at most the available amount; an equal total passes, and
    /// an empty list costs 0.
    /// </summary>
    private bool FilterByStamina(List<Skill> skills, int availableStamina)
    {
        int required = 0;

        for (int i = 0; i < skills.Count; i++)
        {
            required += skills[i].Stamina;
        }

        if (required <= availableStamina)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each permutation that passes the stamina filter is wrapped and scored. Example: with 5
    /// stamina and skills costing 3 and 4, each single skill is kept but the pair, costing 7, is
    /// dropped.
    /// </summary>
    private List<HandPermutation> GetPermutations(List<Skill> skills, int stamina, Category state, AiInfo info)
    {
        List<HandPermutation> finalPermutations = new List<HandPermutation>();
        List<List<Skill>> permutations = skills.GetPermutations();           

        for (int i = 0; i < permutations.Count; i++)
        {
            if (FilterByStamina(permutations[i], stamina))
            {
                HandPermutation hand = new HandPermutation();
                hand.Initialise(permutations[i], stamina, state, info);
                finalPermutations.Add(hand);
            }
        }

        return finalPermutations;
    }

    /// <summary>
    /// Discipline, target and value checks run only on offence; the Id and secondary checks run in
    /// both states. PriorityValue is passed as the bonus to every check, and as both arguments of
    /// CheckValue. m_Info must be set first.
    /// </summary>
    protected void CheckAdvantages()
    {
        for (int i = 0; i < m_Hands.Count; i++)
        {
            if (State == Category.Offence)
            {
                if (m_Info.PriorityDiscipline.Count > 0)
                {
                    m_Hands[i].CheckForDiscipline(m_Info.PriorityDiscipline, m_Info.PriorityValue);
                }

                if (m_Info.PriorityTarget.Count > 0)
                {
                    m_Hands[i].CheckForTarget(m_Info.PriorityTarget, m_Info.PriorityValue);
                }

                if (m_Info.PriorityValue > 0)
                {
                    m_Hands[i].CheckValue(m_Info.PriorityValue, m_Info.PriorityValue);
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
    #endregion
}

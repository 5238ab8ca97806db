/*
 * Drives the weakest computer opponent. It builds the opponent's possible hands, scores its own
 * candidate hands against them with a random value offset, sorts them by block or damage value
 * depending on the side it is playing, and then calls Pick before handing control to the base
 * ChooseStrat.
 */
using System.Collections.Generic;

public class EasiestAi : ComputerAi
{
    public EasiestAi()
    {
        SetDifficulty(AiType.Easiest);
    }

    protected override void ChooseStrat()
    {
        m_OpponentHand = new HandPermutation();
        m_OpponentHand.Initialise(m_Opponent.Skills, m_Opponent.Fighter.Stamina, State, m_Info);

        if (State == Category.Defence)
        {
            for (int i = 0; i < m_Hands.Count; i++)
            {
                if (!m_Hands[i].HasTargets(m_OpponentHand))
                {
                    m_Hands.RemoveAt(i);
                    i--;
                }
            }
        }

        for (int i = 0; i < m_Hands.Count; i++)
        {
            m_Hands[i].CompareAllHandsAgainstOpponent(m_OpponentHand);
        }

        CheckStamina();
        var parameters = new List<Params>();
        if (State == Category.Defence)
        {
            parameters.Add(Params.BestBlock);
        }
        else
        {
            parameters.Add(Params.MaxDamage);
        }

        m_Hands = Weight(parameters, m_Opponent.Chosen, this);

        // When GetRandom(0, 5) returns 0, Pick(0, 0) is used instead of Pick(3, 5), over the list
        // sorted in Weight.
        if (Utilities.GetRandom(0, 5) == 0)
        {
            Pick(0, 0);
        }
        else
        {
            Pick(3, 5);
        }

        base.ChooseStrat();
    }

    private Params CheckStamina()
    {
        return Params.LittleStamina;
    }

    private List<HandPermutation> Weight(List<Params> parameters, List<Skill> opponentSkills, CombatAi ai)
    {
        for (int i = 0; i < m_Hands.Count; i++)
        {
            for (int j = 0; j < parameters.Count; j++)
            {
                // Only stamina parameters run the stamina filter; ChooseStrat passes only
                // BestBlock or MaxDamage.
                if (parameters[j] == Params.AllStamina || parameters[j] == Params.LittleStamina || parameters[j] == Params.SomeStamina)
                {
                    AiFilter.Stamina(m_Hands[i], parameters[j], m_Info);
                }
            }

            if (m_Hands[i].Skills.Count > 0)
            {
                // A random offset in GetRandom(-4, 5) adds noise to each non-empty hand before its
                // weights are combined.
                m_Hands[i].ApplyValueWeight(Utilities.GetRandom(-4, 5));
            }

            m_Hands[i].CombineWeights();
        }

        if (parameters.Contains(Params.BestBlock))
        {
            m_Hands = AiFilter.SortMaxBlockValue(m_Hands);
        }
        else if (parameters.Contains(Params.MaxDamage))
        {
            m_Hands = AiFilter.SortWorstDamageValue(m_Hands);
        }

        return m_Hands;
    }
}

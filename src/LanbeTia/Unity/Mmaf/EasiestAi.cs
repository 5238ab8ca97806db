/*
 * Easiest computer opponent: it scores its candidate hands against a model of the opponent's hand
 * and sorts them by block value in defence or by damage value in offence. ChooseStrat builds the
 * opponent HandPermutation, drops defence hands with no targets against it, and compares and
 * weights every hand. It then calls Pick with one of two random settings before the base class
 * finishes the turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class EasiestAi : ComputerAi
    {
        public EasiestAi() : base()
        {
            SetDifficulty(AiType.Easiest);
        }

        protected override void ChooseStrat()
        {
            m_OpponentHand = new HandPermutation();
            m_OpponentHand.Initialise(OpponentAi.Skills, OpponentAi.Fighter.Stamina, State, m_Info);
            if (State == Category.Defence)
            {
                for (int i = 0; i < m_Hands.Count; i++)
                {
                    // In defence, a hand for which HasTargets finds nothing against the opponent's
                    // hand is dropped. The index steps back after RemoveAt.
                    if (!m_Hands[i].HasTargets(m_OpponentHand))
                    {
                        m_Hands.RemoveAt(i);
                        i--;
                    }
                }
            }
            for (int i = 0; i < m_Hands.Count; i++)
                m_Hands[i].CompareAllHandsAgainstOpponent(m_OpponentHand);
            Params staminaLogic = CheckStamina();
            List<Params> parameters = new List<Params>();
            if (State == Category.Defence)
                parameters.Add(Params.BestBlock);
            else
                parameters.Add(Params.MaxDamage);
            m_Hands = Weight(parameters, OpponentAi.Chosen, this);

            if (Utilities.GetRandom(0,5) == 0)
                Pick(0, 0);
            else
                Pick(3, 5);

            base.ChooseStrat();
        }

        private Params CheckStamina()
        {
            return Params.LittleStamina;
        }

        /// <summary>
        /// Each non-empty hand gets a random value weight from GetRandom(-4, 5) before
        /// CombineWeights, so hands of close value can swap places, while empty hands get no noise.
        /// The hands are then sorted by block or damage value, depending on which parameter is
        /// present.
        /// </summary>
        private List<HandPermutation> Weight(List<Params> parameters, List<Skill> opponentSkills, CombatAi user)
        {
            for (int i = 0; i < m_Hands.Count; i++)
            {
                for (int j = 0; j < parameters.Count; j++)
                {
                    if (parameters[j] == Params.AllStamina || parameters[j] == Params.LittleStamina || parameters[j] == Params.SomeStamina)
                        AiFilter.Stamina(m_Hands[i], parameters[j], m_Info);
                }
                if (m_Hands[i].Skills.Count > 0)
                    m_Hands[i].ApplyValueWeight(Utilities.GetRandom(-4, 5));
                m_Hands[i].CombineWeights();
            }

            if (parameters.Contains(Params.BestBlock))
                m_Hands = AiFilter.SortMaxBlockValue(m_Hands);
            else if (parameters.Contains(Params.MaxDamage))
                m_Hands = AiFilter.SortWorstDamageValue(m_Hands);
            return m_Hands;
        }
    }
}

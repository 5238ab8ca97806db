/*
 * Scripted opponent that plays a preset order. At construction it reads the opponent order from
 * the shared CombatInfo. Each ChooseStrat takes that turn's list of indexes into its Skills and
 * then advances the turn counter.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class FixedAi : ComputerAi
    {
        private AiOrder m_Choices;
        private int m_Index;

        public FixedAi() : base()
        {
            SetDifficulty(AiType.Fixed);
            m_Index = 0;
            m_Choices = Singleton<CombatInfo>.Instance.Info.OpponentOrder;
        }

        protected override void ChooseStrat()
        {
            m_Chosen = new List<Skill>();
            List<int> ids = m_Choices.GetTurnOrder(m_Index);
            ++m_Index;


            for (int i = 0; i < ids.Count; i++)
            {
                int value = ids[i];
                // An index past the end of Skills is logged and skipped, so that turn's choice
                // comes out shorter.
                if (value < Skills.Count)
                    m_Chosen.Add(Skills[value]);
                else
                    Debug.LogError("Fixed AI Out of range Temp - Skills count = " + Skills.Count + " index = " + value);
            }

            base.ChooseStrat();
        }
    }
}

/*
 * Plays a scripted sequence: each ChooseStrat call takes the next turn's entry from the opponent
 * order in CombatInfo and turns its indices into skills from Skills. Indices past the end are
 * logged and skipped.
 */
using System.Collections.Generic;

public class FixedAi : ComputerAi
{
    private AiOrder m_Choices;
    private int m_Index;

    public FixedAi()
    {
        SetDifficulty(AiType.Fixed);

        m_Index = 0;
        m_Choices = Singleton<CombatInfo>.Instance.Info.OpponentOrder;
    }

    protected override void ChooseStrat()
    {
        m_Chosen = new List<Skill>();
        var list = m_Choices.GetTurnOrder(m_Index);
        // The index advances once per call, so turn N uses entry N of the order.
        m_Index++;

        for (int i = 0; i < list.Count; i++)
        {
            var val = list[i];

            if (val < Skills.Count)
            {
                m_Chosen.Add(Skills[val]);
            }
            else
            {
                UnityEngine.Debug.LogError("Fixed AI Out of range Temp - Skills count = " + Skills.Count + " index = " + val);
            }
        }

        base.ChooseStrat();
    }
}

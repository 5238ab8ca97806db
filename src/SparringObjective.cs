/*
 * Training objective checked against a finished sparring match. Update reads the player's stamp
 * from a MatchStamp and picks one statistic according to the objective type, then compares it with
 * the target. Types whose names also appear in SecondaryInfoType are read from per-secondary
 * stats. The remaining types map to fixed fighter totals. m_IsTurn selects the highest-per-turn
 * variant wherever one exists.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SparringObjective : TrainingObjective
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private SparringObjectiveType m_Type;
    [SerializeField]
    private SecondaryType         m_Secondary;
    [SerializeField]
    private bool                  m_IsTurn;
    [SerializeField]
    private bool                  m_Forward;
    //============================================================
    //============================================================
    public override bool Forward         { get { return m_Forward; } }
    public SecondaryType Secondary       { get { return m_Secondary; } }
    //============================================================
    //============================================================
    public override RequirementStatus Update(object obj)
    {
        var stamp = obj as MatchStamp;

        if(stamp != null)
        {
            var val = GetTargetValue(stamp.PlayerStamp);
            var com = CheckComparison(val);

            return new RequirementStatus(com, val);
        }

        return new RequirementStatus(false, 0);
    }
    //============================================================
    //  Evaluation Methods
    //============================================================
    private int GetTargetValue(FighterStamp fighter)
    {
        // The type name is matched against the SecondaryInfoType names, so an entry present in
        // both enums is handled by the stats branch and never reaches the switch.
        var stringRep = m_Type.ToString();

        if(Utilities.IsEnum<SecondaryInfoType>(stringRep))
        {
            var s     = Extensions.ParseEnum<SecondaryInfoType>(stringRep, false);
            var stats = fighter.StatsBySecondaries;

            return m_IsTurn ? stats.GetHighestStats(s, m_Secondary) : 
                              stats.GetStats(s, m_Secondary);
        }
        else
        {
            switch(m_Type)
            {
                case SparringObjectiveType.HealthValue:
                    return fighter.HealthTotal;
                case SparringObjectiveType.NoDamage:
                    return m_IsTurn ? fighter.NoDamageRecievedHighest : 
                                      fighter.NoDamageRecieved;
                case SparringObjectiveType.StaminaTotal:
                    return m_IsTurn ? fighter.StaminaUsedHighest : 
                                      fighter.StaminaUsed;
                case SparringObjectiveType.StaminaValue:
                    return fighter.LowestStamina;
                // Types not listed here always score 0.
                default:
                    return 0;
            }
        }
    }
    //============================================================
}

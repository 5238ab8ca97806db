/*
 * Sparring session whose lock state adds gatekeeper rules to the base session lock. A gatekeeper
 * session opens only when the fighter's level reaches the level set for the session's discipline
 * and belt. When the fighter already holds that belt in the discipline, the session also requires
 * maximum experience. Match details are resolved by id through LinkMatchInfo.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SparringSession : TrainingSession
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private SparringType  m_Type;
    [SerializeField]
    private string        m_MatchInfoId;
    [SerializeField]
    private SparringArea  m_Area;
    //============================================================
    //  Properties
    //============================================================
    public override bool  IsGatekeeper  { get { return m_Type == SparringType.GateKeeper; } }
    public SparringType   Type          { get { return m_Type; } }
    public SparringArea   Area          { get { return m_Area; } }
    public MatchInfo      Info          { get; private set; }
    //============================================================
    //  Unlocking
    //============================================================
    public override bool IsLocked()
    {
        if(base.IsLocked())
            return true;

        if(IsComplete())
            return false;

        if(IsGatekeeper)
        {
            if(IsLockedByLevel())
                return true;

            if(IsLockedByExp())
                return true;
        }

        return false;
    }
    public bool IsLockedByLevel()
    {
        int level;
        return IsLockedByLevel(out level);
    }
    /// <summary>
    /// The out parameter returns the required level even when the session is unlocked. Example:
    /// with a required level of 5, a fighter at level 4 is locked and a fighter at level 5 is not.
    /// </summary>
    public bool IsLockedByLevel(out int level)
    {
        level = Singleton<Data>.Instance.Training.GetGatekeeperLevel(m_Discipline.Type, m_Rank.Belt);
        
        return GameState.Fighter.State.Level < level;
    }
    /// <summary>
    /// Applies only while the fighter's current belt in this discipline equals the session's belt.
    /// Any other belt never locks by experience.
    /// </summary>
    public bool IsLockedByExp()
    {
        if(GameState.Fighter.Training.GetBelt(m_Discipline.Type) == m_Rank.Belt)
            return GameState.Fighter.Training.IsAtMaxExp(m_Discipline.Type) == false;

        return false;
    }
    //============================================================
    //============================================================
    public void LinkMatchInfo(List<MatchInfo> matchInfos)
    {
        Info = matchInfos.FindById(m_MatchInfoId);
    }
    //============================================================
}

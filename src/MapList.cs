/*
 * Defines two kinds of map node. Fight nodes hold objectives, star rewards and ids that the Link
 * methods resolve against loaded lists into the opponent, match info and fight reward, so those
 * methods must run before the properties are read. Gate nodes hold requirements checked against
 * the current fighter's belt, level, stars, fight count or wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class FightNode : MapNode
{
    [SerializeField]
    List<SparringObjective> m_Objectives;
    [SerializeField]
    List<StarReward> m_StarReward;
    [SerializeField]
    string m_FightRewardId;
    [SerializeField]
    int m_ExpReward;
    [SerializeField]
    string m_MatchInfoId;
    [SerializeField]
    string m_FighterId;
    [SerializeField]
    Discipline m_Discipline;
    [SerializeField]
    ArenaType m_Arena;
    [SerializeField]
    int m_Number;
    [SerializeField]
    bool m_IsChampion;

    public List<SparringObjective> Objectives { get { return m_Objectives.Clone(); } }
    public FighterInfo Opponent { get; private set; }
    public MatchInfo MatchInfo { get; private set; }
    public Reward FightReward { get; private set; }
    public int ExpReward { get { return m_ExpReward; } }
    public ArenaType Arena { get { return m_Arena; } }
    public bool IsChampion { get { return m_IsChampion; } }
    public int Number { get { return m_Number; } }
    /// <summary>
    /// Calls Update on every objective with the finished match's stamp and keeps those reporting
    /// success.
    /// </summary>
    public List<SparringObjective> GetCompletedObjectives(MatchStamp matchStamp)
    {
        return m_Objectives.FindAll(o => o.Update(matchStamp).Success == true);
    }
    public void LinkMatchInfo(List<MatchInfo> infos)
    {
        MatchInfo = infos.FindById(m_MatchInfoId);
    }

    public void LinkFighter(List<FighterInfo> fighters)
    {
        Opponent = fighters.FindById(m_FighterId);
    }

    /// <summary>
    /// Resolves the fight reward, then passes the same list to each star reward so it can link its
    /// own.
    /// </summary>
    public void LinkRewards(List<Reward> rewards)
    {
        FightReward = rewards.FindById(m_FightRewardId);
        m_StarReward.ForEach(sr => sr.LinkReward(rewards));
    }
}

[Serializable]
public class GateNode : MapNode
{
    [SerializeField]
    List<GateNodeRequirement> m_Requirements;

    public GateNode() { }
    /// <summary>
    /// Evaluates every requirement with this node as tracker and tags each status with its
    /// requirement. An empty result means the gate is open.
    /// </summary>
    public List<RequirementStatus> GetFailedRequirements()
    {
        var statuses = m_Requirements.Extract(r =>
        {
            var status = r.Update(this);
            status.Requirement = r;
            return status;
        });
        return statuses.FindAll(s => s.Success == false);
    }
}

[Serializable]
public class GateNodeRequirement : Requirement
{
    [SerializeField]
    Discipline m_Discipline;
    [SerializeField]
    DisciplineBelt m_Belt;
    [SerializeField]
    GateType m_Type;

    public GateNodeRequirement() { }

    /// <summary>
    /// Each case returns success plus how far short the fighter is; a Level gate with Max 10 and
    /// level 7 gives (false, 3), and a negative gap means the fighter is past the bar.
    /// </summary>
    public override RequirementStatus Update(object tracker)
    {
        var fighter = GameState.Fighter;
        var node = tracker as GateNode;

        switch (m_Type)
        {
            case GateType.Discipline:
                // With no specific discipline, the belt from the fighter's customisation is
                // compared; otherwise the belt earned in that discipline is used. The gap is the
                // difference of the enum values.
                var userBelt = fighter.Customisation.BeltColour;
                if (m_Discipline != Discipline.None)
                    userBelt = fighter.Training.GetBelt(m_Discipline);
                return new RequirementStatus(userBelt >= m_Belt, (int)m_Belt - (int)userBelt);


            case GateType.Level:
                int level = fighter.State.Level;
                return new RequirementStatus(level >= Max, Max - level);


            // Sums the fighter's stars over every node of this gate's map, so tracker must be a
            // GateNode with a parent map.
            case GateType.Stars:
                var nodeIds = node.ParentMap.Nodes.Extract(n => n.Id);
                var nodeStarCounts = nodeIds.Extract(id => fighter.Story.GetStarCount(id));
                int userStarCount = nodeStarCounts.Sum();
                return new RequirementStatus(userStarCount >= Max, Max - userStarCount);


            case GateType.Fights:
                int fights = GameState.Fighter.State.TotalFights;
                return new RequirementStatus(fights >= Max, Max - fights);


            case GateType.Wins:
                int wins = GameState.Fighter.State.Wins;
                return new RequirementStatus(wins >= Max, Max - wins);

            // Unknown gate types fail with a gap of zero.
            default: return new RequirementStatus(false, 0);
        }
    }
}

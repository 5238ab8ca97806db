/*
 * Extends a map node with the data for a fight: objectives, star rewards, experience, opponent and
 * match setup. Serialized ids are resolved into objects by the Link methods, which must run before
 * Opponent, MatchInfo or Reward are read; until then those stay null.
 */
using System;
using System.Collections.Generic;

using LanbeTia.Unity.Json;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class FightNode : MapNode, ISpendable {
    [SerializeField]
    private List<SparringObjective> m_Objectives;

    [SerializeField]
    private List<StarReward> m_StarReward;

    [SerializeField]
    private string m_FightRewardId;

    [SerializeField]
    private int m_ExpReward = 0;

    [SerializeField]
    private string m_MatchInfoId;

    [SerializeField]
    private string m_FighterId;

    [SerializeField]
    private Discipline m_Discipline;

    [SerializeField]
    private ArenaType m_Arena;

    [SerializeField]
    private int m_Number;

    [SerializeField]
    private bool m_IsChampion;

    [NonSerialized]
    private FighterInfo m_Opponent;

    [NonSerialized]
    private MatchInfo m_MatchInfo;

    [NonSerialized]
    private Reward m_Reward;

    public FightNode() { }

    public List<SparringObjective> Objectives { get { return m_Objectives.Clone(); } }

    public FighterInfo Opponent { get { return m_Opponent; } }

    public MatchInfo MatchInfo { get { return m_MatchInfo; } }

    public Reward Reward { get { return m_Reward; } }

    public int ExpReward {  get { return m_ExpReward; } }

    public ArenaType Arena { get { return m_Arena; } }

    public bool IsChampion { get { return m_IsChampion; } }

    public int Number { get { return m_Number; } }

    /// <summary>
    /// FindAll runs each objective's Update against the stamp, so every objective is evaluated, not
    /// just the completed ones.
    /// </summary>
    public List<SparringObjective> GetCompletedObjectives(MatchStamp matchStamp) {
      return m_Objectives.FindAll(o => o.Update(matchStamp).Success == true);
    }

    public SparringObjectiveType GetObjectiveType() {
      // The first objective's type stands for the whole node; an empty objective list throws.
      return m_Objectives[0].Type;
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an absent id, so each fight node
    /// needs a matching match info entry.
    /// </summary>
    public void LinkMatchInfo(Dictionary<string, MatchInfo> infos) {
      m_MatchInfo = infos[m_MatchInfoId];
    }

    public override void LinkFighter(Dictionary<string, FighterInfo> fighters) {
      base.LinkFighter(fighters);
      m_Opponent = fighters[m_FighterId];
    }

    /// <summary>
    /// A blank fight reward id skips the fight reward, but every star reward is still asked to
    /// link.
    /// </summary>
    public void LinkRewards(Dictionary<string, Reward> rewards) {
      
      if(string.IsNullOrEmpty(m_FightRewardId) == false) {
        m_Reward = rewards[m_FightRewardId];
      }

      m_StarReward.ForEach(sr => sr.LinkRewards(rewards));
    }

    /// <summary>
    /// Explicit interface member exposing the cost inherited from MapNode.
    /// </summary>
    Cost ISpendable.Cost {
      get {
        return Cost;
      }
    }
  }
}

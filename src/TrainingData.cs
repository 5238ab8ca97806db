/*
 * Turns serialized training data into a linked graph when the asset is enabled. Objective ids are
 * resolved into minigame and sparring nodes, and every node finds its successor by id. Each rank
 * then walks that chain and stamps its nodes with their discipline and rank. Later Link calls
 * attach coaches, overrides, match info and rewards, and the queries read the fighter's progress
 * from GameState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrainingData : ScriptableObject {
    
    /// <summary>
    /// Belt that every unlocked discipline must have reached before CanUnlockNewDiscipline allows
    /// another one.
    /// </summary>
    public const DisciplineBelt DisciplineUnlockBelt = DisciplineBelt.Amateur;

    [SerializeField] private List<TrainingDiscipline> m_Disciplines = null;

    [SerializeField] private List<MinigameSession> m_MinigameNodes = null;
    [SerializeField] private List<SparringSession> m_SparringNodes = null;
    [SerializeField] private List<TrainingReward> m_RewardNodes = null;

    [SerializeField] private List<SparringObjective> m_SparringObjectives = null;
    [SerializeField] private List<MinigameObjective> m_MinigameObjectives = null;

    [SerializeField] private List<GatekeeperLevels> m_GatekeeperLevels = null;

    private List<TrainingNode> m_AllNodes;

    public List<TrainingDiscipline> Disciplines {
        get { return m_Disciplines.Clone(); } 
    }

    private void OnEnable() {
        m_MinigameNodes.ForEach(n => n.LinkObjectives(m_MinigameObjectives));
        m_SparringNodes.ForEach(n => n.LinkObjectives(m_SparringObjectives));
        m_AllNodes = new List<TrainingNode>();
        m_MinigameNodes.ForEach(n => m_AllNodes.Add(n));
        m_SparringNodes.ForEach(n => m_AllNodes.Add(n));
        m_RewardNodes.ForEach(n => m_AllNodes.Add(n));
        // Nodes must set Next and Prev first, because each rank collects its nodes by following
        // Next from its first node id.
        m_AllNodes.ForEach(n => n.LinkNodes(m_AllNodes));
        m_Disciplines.ForEach(d => d.Ranks.ForEach(r => r.LinkNodes(m_AllNodes)));
        // SetParents walks the node list that each rank built in the line above, so it must come
        // after rank linking.
        m_Disciplines.ForEach(d => d.Ranks.ForEach(r => r.SetParents(d)));
    }

    public bool IsValidDiscipline(Discipline discipline) {
        return GetDiscipline(discipline) != null;
    }

    public TrainingDiscipline GetDiscipline(Discipline discipline) {
        return m_Disciplines.Find(d => d.Type == discipline);
    }

    /// <summary>
    /// A locked discipline gives 0. Otherwise the row is chosen by the discipline state's Order and
    /// the entry within it by belt.
    /// </summary>
    public int GetGatekeeperLevel(Discipline discipline, DisciplineBelt belt) {
        if (GameState.Fighter.Training.IsDisciplineUnlocked(discipline)) {
            var state = GameState.Fighter.Training.GetDisciplineState(discipline);
            return m_GatekeeperLevels[state.Order][belt];
        }
        return 0;
    }

    /// <summary>
    /// True only when every unlocked discipline has reached Amateur and fewer are unlocked than
    /// exist, excluding None and MMA. For example, two unlocked at Amateur out of four available
    /// gives true, but one of them below Amateur gives false.
    /// </summary>
    public bool CanUnlockNewDiscipline() {
        var unlocked = GameState.Fighter.Training.GetUnlockedDisciplines();
        var available = m_Disciplines.FindAll(d => d.Type != Discipline.None && d.Type != Discipline.MMA);
        var advanced = unlocked.FindAll(d => GameState.Fighter.Training.GetBelt(d) >= DisciplineUnlockBelt);
        return unlocked.Count == advanced.Count && unlocked.Count < available.Count;
    }

    public void LinkOverrides(List<SessionOverride> overrides) {
        m_MinigameNodes.ForEach(n => n.LinkOverrides(overrides));
        m_SparringNodes.ForEach(n => n.LinkOverrides(overrides));
    }

    /// <summary>
    /// Sessions build their coach overrides from the ids stored by LinkOverrides, so that call must
    /// come first.
    /// </summary>
    public void LinkCoaches(List<FighterInfo> info) {
        m_MinigameNodes.ForEach(n => n.LinkCoach(info));
        m_SparringNodes.ForEach(n => n.LinkCoach(info));
    }

    public void LinkMatchInfo(List<MatchInfo> infos) {
        m_SparringNodes.ForEach(n => n.LinkMatchInfo(infos));
    }

    public void LinkRewards(List<Reward> rewards) {
        m_RewardNodes.ForEach(n => n.LinkRewards(rewards));
    }
}

[Serializable]
public class TrainingDiscipline : GameData {
    
    private const int MaxDetails = 3;

    [SerializeField] private Discipline m_Discipline;
    [SerializeField] private List<TrainingRank> m_Ranks = null;

    public List<TrainingRank> Ranks {
        get { return m_Ranks.Clone(); }
    }

    public Discipline Type {
        get { return m_Discipline; }
    }

    /// <summary>
    /// Gives null when no rank has that belt.
    /// </summary>
    public TrainingRank GetRank(DisciplineBelt belt) {
        return m_Ranks.Find(r => r.Belt == belt);
    }

    public bool IsLocked() {
        return !GameState.Fighter.Training.IsDisciplineUnlocked(m_Discipline);
    }

    /// <summary>
    /// Localises the keys built from details-1 to details-3, so the list holds exactly three
    /// strings.
    /// </summary>
    public List<string> GetDetails() {
        var details = new List<string>(MaxDetails);
        for (int i = 0; i < MaxDetails; i++) {
            string key = GetLocalisationKey($"details-{i + 1}");
            details.Add(Localiser.Instance.Localise(key));
        }
        return details;
    }
}

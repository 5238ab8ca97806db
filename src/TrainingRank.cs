using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A belt within a discipline, owning the chain of nodes that starts at m_FirstNodeId.
/// </summary>
[Serializable]
public class TrainingRank : GameData, IComparer<TrainingRank> {

    [SerializeField] private DisciplineBelt m_Belt = default(DisciplineBelt);
    [SerializeField] private string m_FirstNodeId = null;
    [SerializeField] private int m_ExpRequired = 0;

    [NonSerialized] private TrainingDiscipline m_Discipline;
    private List<TrainingNode> m_Nodes;

    public override string Name {
        get { return m_Belt.ToLocalisedString(); }
    }

    /// <summary>
    /// The (ordered) list of session nodes for this rank.
    /// </summary>
    public List<TrainingNode> Nodes {
        get { return m_Nodes.Clone(); }
    }

    public DisciplineBelt Belt {
        get { return m_Belt; }
    }

    public int ExpRequired {
        get { return m_ExpRequired; }
    }

    public List<TrainingReward> Rewards {
        get;
        private set;
    }

    /// <summary>
    /// A rank is open once the player's belt reaches it, so lower ranks stay open after promotion.
    /// </summary>
    public bool IsLocked() {
        // If the discipline is locked
        if (m_Discipline.IsLocked()) return true;
        // If the player's belt is below this rank
        if (GameState.Fighter.Training.GetBelt(m_Discipline.Type) < m_Belt) return true;
        // Otherwise it's unlocked :)
        return false;
    }

    /// <summary>
    /// Gets the gatekeeper level that must be defended in order to fully complete this rank.
    /// </summary>
    public SparringSession GetGatekeeper() {
        return m_Nodes.Find(node => node.IsGatekeeper) as SparringSession;
    }

    /// <summary>
    /// Orders ranks by belt enum value, lowest first.
    /// </summary>
    public int Compare(TrainingRank x, TrainingRank y) {
        return x.m_Belt.CompareTo(y.m_Belt);
    }

    public void SetParents(TrainingDiscipline discipline) {
        this.m_Nodes.ForEach(n => n.SetParents(discipline, this));
        this.m_Discipline = discipline;
    }

    /// <summary>
    /// Walks Next links from the first node; a chain that loops back on itself never ends. Reward
    /// nodes are also gathered into Rewards.
    /// </summary>
    public void LinkNodes(List<TrainingNode> nodes) {
        Rewards = new List<TrainingReward>();
        m_Nodes = new List<TrainingNode>();

        var current = nodes.FindById(m_FirstNodeId);
        while (current != null) {
            m_Nodes.Add(current);
            if (current is TrainingReward) Rewards.Add(current as TrainingReward);
            current = current.Next;
        }
    }
}

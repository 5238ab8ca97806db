/*
 * Base for a node in a rank's chain. Each node stores the id of its successor and, after linking,
 * holds Next and Prev references plus its discipline and rank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class TrainingNode : GameData { 
    
    [SerializeField] private string m_NextNodeId = null;

    [NonSerialized] protected TrainingNode m_Next;
    [NonSerialized] protected TrainingNode m_Prev;
    [NonSerialized] protected TrainingDiscipline m_Discipline;
    [NonSerialized] protected TrainingRank m_Rank;

    public virtual bool IsGatekeeper {
        get { return false; }
    }

    public TrainingDiscipline Discipline {
        get { return m_Discipline; }
    }

    public TrainingRank Rank {
        get { return m_Rank; }
    }

    public TrainingNode Next {
        get { return m_Next; }
    }

    public TrainingNode Prev {
        get { return m_Prev; }
    }

    public abstract bool IsComplete();

    /// <summary>
    /// A complete node is never locked. Otherwise it is locked if its discipline or rank is locked,
    /// or if the previous node is incomplete or itself locked, which recurses back along the chain.
    /// For nodes A, B and C in an unlocked rank with only A complete, B is open and C is locked.
    /// </summary>
    public virtual bool IsLocked() {
        if (IsComplete()) return false;
        if (this.m_Discipline.IsLocked()) return true;
        if (this.m_Rank.IsLocked()) return true;
        if (this.m_Prev != null) {
            if (!this.m_Prev.IsComplete()) return true;
            if (this.m_Prev.IsLocked()) return true;
        }
        return false;
    }

    public void SetParents(TrainingDiscipline discipline, TrainingRank rank) {
        this.m_Discipline = discipline;
        this.m_Rank = rank;
    }

    /// <summary>
    /// Also sets the successor's Prev, so if two nodes name the same successor, the one linked
    /// later is kept.
    /// </summary>
    public void LinkNodes(List<TrainingNode> nodes) {
        if (!string.IsNullOrEmpty(m_NextNodeId)) {
            m_Next = nodes.FindById(m_NextNodeId);
            m_Next.m_Prev = this;
        }
    }
}

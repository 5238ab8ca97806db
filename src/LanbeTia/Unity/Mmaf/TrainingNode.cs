/*
 * Models one step in a training chain. Nodes are loaded with only the id of the next node.
 * LinkNodes turns that id into two-way Next/Prev links, and SetParents attaches the owning
 * discipline and rank. Lock checks combine the parents' locks with the chain: a node opens once
 * its predecessor is both complete and unlocked, so the check walks back through Prev. Each
 * subclass decides completion through the abstract IsComplete(profile). TrainingRank builds its
 * node list by following Next, so it depends on these links being set first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public abstract class TrainingNode : GameData
    {
        [SerializeField]
        private string m_NextNodeId;

        [NonSerialized]
        protected TrainingNode m_Next;

        [NonSerialized]
        protected TrainingNode m_Prev;

        [NonSerialized]
        protected TrainingDiscipline m_Discipline;

        [NonSerialized]
        protected TrainingRank m_Rank;

        public virtual TrainingLocation Location           { get { return TrainingLocation.None; } }
        public virtual bool             HasValidStars      { get { return false;                 } }
        public virtual bool             IsGatekeeper       { get { return false;                 } }
        public TrainingDiscipline       Discipline         { get { return m_Discipline;          } }
        public TrainingRank             Rank               { get { return m_Rank;                } }
        public TrainingNode             Next               { get { return m_Next;                } }
        public TrainingNode             Prev               { get { return m_Prev;                } }

        public bool IsComplete()
        {
            // With no current fighter the node reads as incomplete, and the subclass check is
            // never called.
            return GameState.Fighter != null ? IsComplete(GameState.Fighter) : false;
        }

        public bool IsLocked()
        {
            return IsLocked(GameState.Fighter);
        }

        /// <summary>
        /// The order of checks matters. Parent locks override completion, and completion overrides
        /// the chain, so a finished node stays open whatever its predecessors report. Example:
        /// discipline and rank are unlocked, this node is incomplete, and Prev is complete but
        /// itself locked; the result is true.
        /// </summary>
        public virtual bool IsLocked(FighterProfile profile)
        {
            if (m_Discipline.IsLocked(profile))
            {
                return true;
            }

            if (m_Rank.IsLocked(profile))
            {
                return true;
            }

            if (IsComplete(profile))
            {
                return false;
            }
            
            if (m_Prev != null)
            {
                if (!m_Prev.IsComplete(profile))
                {
                    return true;
                }

                // This recursion walks back through each earlier node until it reaches one whose
                // Prev is null.
                if (m_Prev.IsLocked(profile))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// IsLocked dereferences m_Discipline and m_Rank, so this must run before any lock check.
        /// </summary>
        public void SetParents(TrainingDiscipline discipline, TrainingRank rank)
        {
            m_Discipline = discipline;
            m_Rank       = rank;
        }

        /// <summary>
        /// An empty next id marks the end of the chain. Otherwise the successor's m_Prev is also
        /// pointed back at this node, which makes the links two-way.
        /// </summary>
        public void LinkNodes(List<TrainingNode> nodes)
        {
            if (!string.IsNullOrEmpty(m_NextNodeId))
            {
                m_Next      = nodes.FindById(m_NextNodeId);
                m_Next.m_Prev = this;
            }
        }

        public abstract bool IsComplete(FighterProfile profile);
    }
}

/*
 * Groups the nodes of one discipline that belong to one belt. LinkNodes builds the ordered node
 * list by starting at the first node id and following Next, so the node-level links must already
 * exist. SetParents then pushes the discipline and this rank down to every node, so it needs that
 * list filled. Lock checks and star totals read the fighter's training record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class TrainingRank : GameData, IComparer<TrainingRank>
    {
        [SerializeField]
        private DisciplineBelt m_Belt;

        [SerializeField]
        private string m_FirstNodeId;

        [SerializeField]
        private int m_StarsRequired;

        [SerializeField]
        private int m_ExpIncrement;

        [SerializeField]
        private int m_ExpRequired;

        [NonSerialized]
        private TrainingDiscipline m_Discipline;

        /// <summary>
        /// Built by LinkNodes and null until then; Nodes, SetParents and the star and reward
        /// queries all rely on it.
        /// </summary>
        private List<TrainingNode> m_Nodes;

        public override string Name         { get { return m_Belt.ToLocalisedString();       } }
        public List<TrainingNode> Nodes     { get { return m_Nodes.Clone();                  } }
        public DisciplineBelt Belt          { get { return m_Belt;                           } }
        public int StarsRequired            { get { return m_StarsRequired;                  } }
        public int ExpIncrement             { get { return m_ExpIncrement;                   } }
        public int ExpRequired              { get { return m_ExpRequired;                    } }

        public bool IsLocked() 
        { 
            return IsLocked(GameState.Fighter); 
        }

        /// <summary>
        /// Locked when the discipline is locked, or when the fighter's belt in this discipline has
        /// a lower enum value than this rank's belt. Example: fighter belt 2 against rank belt 3 is
        /// locked; belt 3 or higher is not.
        /// </summary>
        public bool IsLocked(FighterProfile profile)
        {
			if (m_Discipline.IsLocked(profile))
			{
				return true;
			}

            return (int)profile.Training.GetBelt(m_Discipline.Type) < (int)m_Belt;
        }

        /// <summary>
        /// Orders ranks by belt enum value. It reads only its arguments, so any instance can serve
        /// as the comparer.
        /// </summary>
        public int Compare(TrainingRank x, TrainingRank y)
        {
            return ((int)x.m_Belt).CompareTo((int)y.m_Belt);
        }

        /// <summary>
        /// The gatekeeper stays locked until the stars earned across this rank's sessions reach
        /// StarsRequired.
        /// </summary>
        public bool IsGatekeeperLockedByStars()
        {
            return GetStarsAchieved() < StarsRequired;
        }

        public int GetStarsAchieved()
        {
            // Only TrainingSession nodes carry stars; rewards and other node kinds are skipped.
            List<TrainingNode> good = m_Nodes.FindAll(n => n is TrainingSession);

            // Reads GameState.Fighter directly rather than taking a profile. Example: sessions
            // with 3, 2 and 0 stars give 5.
            return good.Sum(n => GameState.Fighter.Training.GetStars(n.Id));
        }

        public SparringSession GetGatekeeper()
        {
            // Returns the first node flagged as gatekeeper, or null if there is none or it is not
            // a SparringSession.
            return m_Nodes.Find(n => n.IsGatekeeper) as SparringSession;
        }

        public List<TrainingReward> GetRewardNodes()
        {
            // Nodes that are not TrainingReward map to null and are filtered out.
            return m_Nodes.Extract(n =>     n as TrainingReward)
                              .FindAll(r => r != null);
        }
        
        public void SetParents(TrainingDiscipline discipline)
        {
            m_Nodes.ForEach(n => n.SetParents(discipline, this));
            m_Discipline = discipline;
        }

        public void LinkNodes(List<TrainingNode> nodes)
        {
            m_Nodes  = new List<TrainingNode>();

            // Walks from the first node to the end of the Next chain, so m_Nodes keeps chain
            // order.
            for (var next = nodes.FindById(m_FirstNodeId); next != null; next = next.Next)
            {
                m_Nodes.Add(next);
            }
        }
    }
}

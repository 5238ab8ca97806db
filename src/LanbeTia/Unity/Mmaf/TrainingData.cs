/*
 * Holds all training content and wires it together on enable. Sessions get their objectives, and
 * every minigame, sparring and reward node is gathered into one list. Nodes and each discipline's
 * ranks are linked against that list, ranks are given their discipline, and an id dictionary is
 * built for lookups. Later Link calls attach overrides, coaches, match infos and rewards. The
 * queries answer node lookups, gatekeeper levels and whether another discipline can be unlocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class TrainingData : ScriptableObject
    {
        /// <summary>
        /// The belt a fighter must reach in every unlocked discipline before a new discipline can
        /// be unlocked.
        /// </summary>
        public const DisciplineBelt DisciplineUnlockBelt = DisciplineBelt.DanTwo;

        // Values
        [SerializeField]
        private List<TrainingDiscipline> m_Disciplines;
        [SerializeField]
        private List<MinigameSession> m_MinigameNodes;
        [SerializeField]
        private List<SparringSession> m_SparringNodes;
        [SerializeField]
        private List<TrainingReward> m_RewardNodes;
        [SerializeField]
        private List<SparringObjective> m_SparringObjectives;
        [SerializeField]
        private List<MinigameObjective> m_MinigameObjectives;
        /// <summary>
        /// Indexed by a discipline's unlock order; GetGatekeeperLevel picks an entry by that order
        /// and then reads it by belt.
        /// </summary>
        [SerializeField]
        private List<GatekeeperLevels> m_GatekeeperLevels;

        private Dictionary<string, TrainingNode> m_NodeDictionary;
        private List<TrainingNode> m_AllNodes;

        // Properties
        public List<TrainingDiscipline> Disciplines { get { return m_Disciplines.Clone(); } }
        public List<MinigameSession> Minigames { get { return m_MinigameNodes.Clone(); } }

        private void OnEnable()
        {
            m_MinigameNodes.ForEach(n => n.LinkObjectives<MinigameObjective>(m_MinigameObjectives));
            m_SparringNodes.ForEach(n => n.LinkObjectives<SparringObjective>(m_SparringObjectives));

            m_AllNodes = new List<TrainingNode>();
            m_MinigameNodes.ForEach(n => m_AllNodes.Add(n));
            m_SparringNodes.ForEach(n => m_AllNodes.Add(n));
            m_RewardNodes.ForEach(n => m_AllNodes.Add(n));

            m_AllNodes.ForEach(n => n.LinkNodes(m_AllNodes));
            m_Disciplines.ForEach(d => d.Ranks.ForEach(r => r.LinkNodes(m_AllNodes)));
            m_Disciplines.ForEach(d => d.Ranks.ForEach(r => r.SetParents(d)));

            m_NodeDictionary = new Dictionary<string, TrainingNode>(m_AllNodes.Count);
            // Dictionary.Add throws ArgumentException if two nodes share an id.
            m_AllNodes.ForEach(n => m_NodeDictionary.Add(n.Id, n));
        }

        public bool IsValidDiscipline(Discipline discipline)
        {
            return GetDiscipline(discipline) != null;
        }

        public TrainingDiscipline GetDiscipline(Discipline discipline)
        {
            return m_Disciplines.Find(d => d.Type == discipline);
        }

        public MinigameSession GetMinigame(string id)
        {
            if (m_NodeDictionary.ContainsKey(id))
            {
                // Yields null both for an unknown id and for a node that is not a MinigameSession.
                return m_NodeDictionary[id] as MinigameSession;
            }

            return null;
        }

        public TrainingNode GetNode(string id)
        {
            if (m_NodeDictionary.ContainsKey(id))
            {
                return m_NodeDictionary[id];
            }

            return null;
        }

        public DisciplineBelt GetBelt(string id)
        {
            var node = GetNode(id);

            if (node != null)
            {
                return node.Rank.Belt;
            }

            // Unknown ids map to DisciplineBelt.None.
            return DisciplineBelt.None;
        }

        public bool HasAvailableNode()
        {
            return m_AllNodes.Exists(n => !n.IsLocked() && !n.IsComplete());
        }

        public int GetGatekeeperLevel(FighterProfile profile, Discipline discipline, DisciplineBelt belt)
        {
            if (profile.Training.IsDisciplineUnlocked(discipline))
            {
                var state = profile.Training.GetDisciplineState(discipline);
                // The discipline's unlock order selects the GatekeeperLevels entry, and the belt
                // selects the level inside it. A discipline that is not unlocked gives 0.
                return m_GatekeeperLevels[state.Order][belt];
            }

            return 0;
        }

        public bool CanUnlockNewDiscipline()
        {
            var unlocked = GameState.Fighter.Training.GetUnlockedDisciplines();
            var all = m_Disciplines.FindAll(d => d.Type != Discipline.None && d.Type != Discipline.MMA);
            // Example: with 2 unlocked disciplines both at DanTwo or higher and 5 eligible ones
            // (excluding None and MMA), the result is true. It is false if either is below DanTwo
            // or if all 5 are unlocked. With none unlocked it is true whenever any eligible
            // discipline exists.
            var maxedTier = unlocked.FindAll(d => GameState.Fighter.Training.GetBelt(d) >= DisciplineUnlockBelt);

            return unlocked.Count == maxedTier.Count && unlocked.Count < all.Count;
        }

        public void LinkOverrides(Dictionary<string, List<SessionOverride>> overrides)
        {
            // Overrides and coaches go to minigame and sparring sessions, match infos to sparring
            // sessions only, and rewards to reward nodes only.
            m_MinigameNodes.ForEach(n => n.LinkOverrides(overrides));
            m_SparringNodes.ForEach(n => n.LinkOverrides(overrides));
        }

        public void LinkCoaches(Dictionary<string, FighterInfo> info)
        {
            m_MinigameNodes.ForEach(n => n.LinkCoach(info));
            m_SparringNodes.ForEach(n => n.LinkCoach(info));
        }

        public void LinkMatchInfo(Dictionary<string, MatchInfo> infos)
        {
            m_SparringNodes.ForEach(n => n.LinkMatchInfo(infos));
        }

        public void LinkRewards(Dictionary<string, Reward> rewards)
        {
            m_RewardNodes.ForEach(n => n.LinkRewards(rewards));
        }
    }
}

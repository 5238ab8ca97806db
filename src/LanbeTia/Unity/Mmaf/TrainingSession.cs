/*
 * A playable training session in a chain, with a cost, objectives, experience values, and a coach
 * and icon that can differ per team. After loading, the Link methods resolve ids. LinkObjectives
 * fills the objective list. LinkOverrides builds the per-team id tables and must run before
 * LinkCoach, which reads m_OverriddenCoachIds and fills m_OverriddenCoaches. Coach and SpriteId
 * then pick the entry for the current fighter's team and fall back to the defaults. A session is
 * complete once at least one star is recorded for it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public abstract class TrainingSession : TrainingNode, ISpendable
    {
        [SerializeField]
        private string m_CoachId;

        [SerializeField]
        private string m_IconId;

        [SerializeField]
        private Cost m_Cost;

        [SerializeField]
        private List<string> m_ObjectiveIds;

        [SerializeField]
        private int m_ExpIncrement;

        [SerializeField]
        private List<int> m_ExpRewards;

        /// <summary>
        /// Null until LinkObjectives runs; HasObjectives reports whether that has happened.
        /// </summary>
        protected List<TrainingObjective> m_Objectives;

        /// <summary>
        /// Keyed by team id, filled by LinkCoach from the ids gathered in LinkOverrides.
        /// </summary>
        private Dictionary<string, FighterInfo> m_OverriddenCoaches;

        private Dictionary<string, string> m_OverriddenCoachIds;

        private Dictionary<string, string> m_OverriddenIconIds;

        private FighterInfo m_DefaultCoach;

        public TrainingSession()
        {
            m_SpriteType = typeof(TrainingSession);
        }

        public override string          SpriteId      { get { return GetIconId();            } }
        /// <summary>
        /// Star values count for every session except a gatekeeper.
        /// </summary>
        public override bool            HasValidStars { get { return !IsGatekeeper;          } }
        public List<TrainingObjective>  Objectives    { get { return m_Objectives.Clone();   } }
        public bool                     HasObjectives { get { return m_Objectives != null;   } }
        public FighterInfo              Coach         { get { return GetCoach();             } }
        public Cost                     Cost          { get { return m_Cost;                 } }
        
        public override bool IsComplete(FighterProfile profile)
        {
            return profile.Training.GetStars(m_Id) >= 1;
        }

        public bool CanAffordCurrency()
        {
            return true;
        }

        public bool CanAffordEnergy()
        {
            return m_Cost.CanAfford();
        }

        public bool CanAfford()
        {
            return CanAffordCurrency() && CanAffordEnergy();
        }

        /// <summary>
        /// Counts the objectives whose Update against the tracker reports Success. Example: 3
        /// objectives with 2 succeeding award 2 stars. Each call runs Update once per objective.
        /// </summary>
        public int GetStarsAwarded(object tracker)
        {
            return m_Objectives.FindAll(o => o.Update(tracker).Success == true).Count;
        }

        /// <summary>
        /// Sums per-star rewards cumulatively. Example: rewards [10, 20, 30] with 2 stars gives 30.
        /// </summary>
        public int GetSessionExp(int stars)
        {
            int exp = 0;
            for (int star = 0; star < stars; star++)
            {
                // stars must not exceed the number of entries in m_ExpRewards, or the index runs
                // past the list.
                exp += m_ExpRewards[star];
            }
            return exp;
        }

        public int GetPlayerExp()
        {
            // Combines this session's increment with its rank's, so SetParents must already have
            // set m_Rank.
            return RewardFormula.PlayerSessionExp(m_ExpIncrement, m_Rank.ExpIncrement);
        }

        public void LinkObjectives<T>(List<T> objectives) where T : TrainingObjective
        {
            // Keeps the order of m_ObjectiveIds. The cast lets a list of any objective subtype be
            // passed in.
            m_Objectives = m_ObjectiveIds.Extract(id => (TrainingObjective)objectives.FindById(id));
        }

        public void LinkOverrides(Dictionary<string, List<SessionOverride>> overrides)
        {
            m_OverriddenCoaches = new Dictionary<string, FighterInfo>();
            m_OverriddenCoachIds = new Dictionary<string, string>();
            m_OverriddenIconIds  = new Dictionary<string, string>();

            // Every session needs an entry in overrides, even an empty list, or the Dictionary
            // indexer throws KeyNotFoundException.
            var list = overrides[m_Id];

            foreach (var o in list)
            {
                if (!string.IsNullOrEmpty(o.CoachId))
                {
                    // Dictionary.Add throws ArgumentException if two overrides name the same team.
                    m_OverriddenCoachIds.Add(o.TeamId, o.CoachId);
                }

                if (!string.IsNullOrEmpty(o.IconId))
                {
                    m_OverriddenIconIds.Add(o.TeamId, o.IconId);
                }
            }
        }

        public void LinkCoach(Dictionary<string, FighterInfo> coaches)
        {
            // The default coach id must be present in coaches, and so must each overridden coach
            // id.
            m_DefaultCoach = coaches[m_CoachId];
            foreach (var pair in m_OverriddenCoachIds)
            {
                m_OverriddenCoaches.Add(pair.Key, coaches[pair.Value]);
            }
        }

        private FighterInfo GetCoach()
        {
            return GetOverridden(m_OverriddenCoaches, m_DefaultCoach);
        }

        private string GetIconId()
        {
            return GetOverridden(m_OverriddenIconIds, m_IconId);
        }

        /// <summary>
        /// Falls back to the default when there is no fighter or no current team, when the table is
        /// still null, or when the team has no entry.
        /// </summary>
        private static T GetOverridden<T>(Dictionary<string, T> options, T defaultOption)
        {
            if (GameState.Fighter != null && GameState.Fighter.Team.CurrentTeam != null)
            {
                var id = GameState.Fighter.Team.CurrentTeam.Id;
                if (options != null && options.ContainsKey(id))
                {
                    return options[id];
                }
            }
            return defaultOption;
        }
    }
}

/*
 * Describes a sparring training session and decides whether a fighter may enter it. IsLocked first
 * applies the base lock and the completion check. For gatekeepers only, it then adds a level check
 * against TrainingData's gatekeeper table and a star check that defers to the rank. Info stays
 * null until LinkMatchInfo has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class SparringSession : TrainingSession
    {
        // Backing Data
        [SerializeField]
        private SparringType m_Type;
        [SerializeField]
        private string m_MatchInfoId;
        [SerializeField]
        private SparringArea m_Area;

        // Properties
        public override TrainingLocation Location { get { return TrainingLocation.Sparring; } }
        public override bool IsGatekeeper { get { return m_Type == SparringType.GateKeeper; } }
        public SparringType Type { get { return m_Type; } }
        public SparringArea Area { get { return m_Area; } }
        public MatchInfo Info { get; private set; }

        /// <summary>
        /// Order matters: a base lock always wins, a completed session is then never locked, and
        /// only gatekeeper sessions reach the level and star checks.
        /// </summary>
        public override bool IsLocked(FighterProfile profile)
        {
            if (base.IsLocked(profile)) return true;
            if (IsComplete(profile)) return false;

            if (IsGatekeeper)
            {
                if (IsLockedByLevel(profile)) return true;
                if (IsLockedByStars(profile)) return true;
            }

            return false;
        }

        public bool IsLockedByLevel(out int level)
        {
            return IsLockedByLevel(GameState.Fighter, out level);
        }

        public bool IsLockedByStars()
        {
            return IsLockedByStars(GameState.Fighter);
        }

        /// <summary>
        /// Assumes the first objective exists and is a SparringObjective; an empty list throws, and
        /// a different type leaves objective null.
        /// </summary>
        public SparringObjectiveType GetObjectiveType()
        {
            SparringObjective objective = m_Objectives[0] as SparringObjective;
            return objective.Type;
        }

        private bool IsLockedByLevel(FighterProfile profile)
        {
            int level;
            return IsLockedByLevel(profile, out level);
        }

        private bool IsLockedByLevel(FighterProfile profile, out int level)
        {
            // Example: a table level of 10 with the fighter at level 8 locks the session and
            // returns 10 in level. GetGatekeeperLevel gives 0 for a discipline the fighter has not
            // unlocked.
            level = Singleton<Data>.Instance.Training.GetGatekeeperLevel(profile, m_Discipline.Type, m_Rank.Belt);
            return profile.State.Level < level;
        }

        private bool IsLockedByStars(FighterProfile profile)
        {
            // Stars matter only once the fighter's belt in this discipline has reached this rank's
            // belt; below that, this check never locks.
            var belt = profile.Training.GetBelt(m_Discipline.Type);
            if (belt >= m_Rank.Belt)
            {
                return m_Rank.IsGatekeeperLockedByStars();
            }
            return false;
        }

        public void LinkMatchInfo(Dictionary<string, MatchInfo> matchInfos)
        {
            // The dictionary indexer throws KeyNotFoundException when m_MatchInfoId is not a key
            // of matchInfos.
            Info = matchInfos[m_MatchInfoId];
        }
    }
}

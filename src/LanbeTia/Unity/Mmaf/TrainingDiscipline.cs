/*
 * Describes one discipline's ranks and finds the rank for a belt, clamping belts that fall outside
 * the ranks. It also reports the discipline's lock state for a fighter and its localised detail
 * lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class TrainingDiscipline : GameData
    {
        private const int MaxDetails = 4;

        // Serialized fields
        [SerializeField]
        private Discipline m_Discipline;
        [SerializeField]
        private List<TrainingRank> m_Ranks;

        public TrainingDiscipline()
        {
        }

        public List<TrainingRank> Ranks { get { return m_Ranks.Clone(); } }
        public Discipline Type { get { return m_Discipline; } }

        public TrainingRank GetRank(DisciplineBelt belt)
        {
            var max = (int)m_Ranks.Last().Belt;
            // The belt is clamped between 0 and the last rank's belt. With a last rank of belt
            // value 5, a request for 7 returns that rank, while a belt in range with no matching
            // rank gives null.
            belt = (DisciplineBelt)((int)belt).Clamp(0, max);

            return m_Ranks.Find(r => r.Belt == belt);
        }

        public bool IsLocked(FighterProfile profile)
        {
            return !profile.Training.IsDisciplineUnlocked(m_Discipline);
        }

        public bool IsLocked()
        {
            return IsLocked(GameState.Fighter);
        }

        public List<string> GetDetails()
        {
            var details = new List<string>(MaxDetails);

            for (int i = 0; i < MaxDetails; ++i)
            {
                // Keys are built from details-1 through details-4, and each one is localised in
                // turn.
                var key = GetLocalisationKey("details-" + (i + 1));
                details.Add(Singleton<Localiser>.Instance.Localise(key));
            }
            return details;
        }

        public static TrainingDiscipline GetDailyDiscipline(Discipline disc)
        {
            // Only the discipline type is set; the new instance has no ranks.
            return new TrainingDiscipline
            {
                m_Discipline = disc
            };
        }
    }
}

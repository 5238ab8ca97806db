/*
 * Quest requirement that checks one task type against a QuestTracker, using the SponsorType values
 * aliased as QuestTaskType. Update first filters by location, then picks a status for each type.
 * Per-fight results come from the tracker's Stamp or Session, while belt, item and star counts
 * come from global fighter state. TestMessage builds a readable summary from the same fields.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using QuestTaskType = SponsorType;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class QuestTaskRequirement : Requirement
    {
        [SerializeField]
        private List<GameLocation> m_Locations;

        [SerializeField]
        private QuestTaskType m_Type;

        [SerializeField]
        private SecondaryType m_Secondary;

        [SerializeField]
        private Discipline m_Discipline;

        [SerializeField]
        private DisciplineBelt m_Belt;

        public QuestTaskRequirement() : base() { }

        /// <summary>
        /// Only the first non-None of secondary, discipline and belt is named, with Max as the
        /// fallback; the locations are then appended with no separator.
        /// </summary>
        public string TestMessage()
        {
            var message = m_Type.ToString() + " ";

            if (m_Secondary != SecondaryType.None)
            {
                message += m_Secondary;
            }
            else if (m_Discipline != Discipline.None)
            {
                message += m_Discipline;
            }
            else if (m_Belt != DisciplineBelt.None)
            {
                message += m_Belt;
            }
            else
            {
                message += Max;
            }

            message += " in ";
            m_Locations.ForEach(l => message += l);

            return message;
        }

        #region Requirement implementation
        public override RequirementStatus Update(object tracker)
        {
            var questTracker = tracker as QuestTracker;
            if (questTracker != null)
            {
                // A None entry in m_Locations acts as a wildcard; otherwise the tracker's location
                // must be listed, or the check fails at once.
                if (!m_Locations.Contains(GameLocation.None) && !m_Locations.Contains(questTracker.Location))
                {
                    return new RequirementStatus(false);
                }

                // The per-fight cases return this when no Stamp was recorded.
                var defaultResult = new RequirementStatus(false);
                switch (m_Type)
                {
                    case QuestTaskType.Win:
                        if (questTracker.Stamp != null)
                        {
                            // Won is treated as a flag: any nonzero value counts as a win.
                            return new RequirementStatus(questTracker.Stamp.Won != 0);
                        }
                        return defaultResult;
                    case QuestTaskType.Damage:
                        if (questTracker.Stamp != null)
                        {
                            // Damage, Block and Secondary each report their matching stat from
                            // StatsBySecondaries as the status amount.
                            return new RequirementStatus(true, questTracker.Stamp.StatsBySecondaries.GetStat(SecondaryInfoType.DamageDealt));
                        }
                        return defaultResult;
                    case QuestTaskType.Block:
                        if (questTracker.Stamp != null)
                        {
                            return new RequirementStatus(true, questTracker.Stamp.StatsBySecondaries.GetStat(SecondaryInfoType.DamageDefended));
                        }
                        return defaultResult;
                    case QuestTaskType.Secondary:
                        if (questTracker.Stamp != null)
                        {
                            return new RequirementStatus(true, questTracker.Stamp.StatsBySecondaries.GetStat(SecondaryInfoType.SecondaryTriggered));
                        }
                        return defaultResult;
                    case QuestTaskType.Discipline:
                        if (questTracker.Stamp != null)
                        {
                            var skills = questTracker.Stamp.StatsBySecondaries.GetUsedSkills();
                            // Counts each used skill whose move belongs to the configured
                            // discipline; three used skills with two matching give an amount of 2.
                            var disciplineSkills = skills.FindAll(s => s.Move.Discipline == m_Discipline);
                            return new RequirementStatus(true, disciplineSkills.Count);
                        }
                        return defaultResult;
                    case QuestTaskType.Belt:
                        // This case does not need the Stamp: it reads every discipline type from
                        // data and the fighter's belt in each one.
                        var disciplines = Singleton<Data>.Instance.Training.Disciplines.Extract(d => d.Type);
                        var beltDisciplines = disciplines.Extract(d => GameState.Fighter.Training.GetBelt(d));

                        int count = 0;
                        foreach (var belt in beltDisciplines)
                        {
                            // Belts are compared by underlying enum value. With m_Belt at the
                            // second belt, and the first, second and third belts across three
                            // disciplines, the count is 2.
                            if (belt >= m_Belt)
                            {
                                count++;
                            }
                        }

                        // This case and the other global-state cases pass a third argument, true,
                        // which the per-fight stat cases leave out.
                        return new RequirementStatus(true, count, true);
                    case QuestTaskType.TrainingSession:
                        if (questTracker.Session != null)
                        {
                            // Any recorded training session counts as one.
                            return new RequirementStatus(true, 1);
                        }
                        return new RequirementStatus(false);
                    case QuestTaskType.ItemsOwned:
                        var itemsOwned = GameState.Fighter.Equipment.Count;
                        return new RequirementStatus(true, itemsOwned, true);
                    case QuestTaskType.TrainingStars:
                        var threeStarCount = GameState.Fighter.Training.GetStarCounts(3);
                        return new RequirementStatus(true, threeStarCount, true);
                }
            }
            // Task types with no case fail here, as do trackers that are not a QuestTracker.
            return new RequirementStatus(false);
        }
        #endregion
    }
}

/*
 * Scores a sparring objective from the player's side of a match stamp. Update takes the stamp and
 * GetTargetValue picks a statistic according to the objective type. The base CheckComparison then
 * decides success, and the statistic is returned alongside the result.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class SparringObjective : TrainingObjective
    {
        // Backing Data
        [SerializeField]
        private SparringObjectiveType m_Type;
        [SerializeField]
        private SecondaryType m_Secondary;
        [SerializeField]
        private bool m_IsTurn;
        [SerializeField]
        private bool m_Forward;

        public override bool Forward { get { return m_Forward; } }
        public SecondaryType Secondary { get { return m_Secondary; } }
        public SparringObjectiveType Type { get { return m_Type; } }

        public override RequirementStatus Update(object obj)
        {
            // Any argument that is not a MatchStamp, including null, gives a failed status with
            // value 0.
            var stamp = obj as MatchStamp;

            if (stamp != null)
            {
                var val = GetTargetValue(stamp.PlayerStamp);
                var check = CheckComparison(val);
                return new RequirementStatus(check, val);
            }

            return new RequirementStatus(false, 0);
        }

        private int GetTargetValue(FighterStamp fighter)
        {
            // The type's enum name is reused here. If SecondaryInfoType has a member with the same
            // name, the value comes from the per-secondary stats for m_Secondary: GetHighestStat
            // when m_IsTurn is set, and GetStat otherwise.
            var type = m_Type.ToString();
            if (Utilities.IsEnum<SecondaryInfoType>(type))
            {
                var infoType = type.ParseEnum<SecondaryInfoType>();
                var stats = fighter.StatsBySecondaries;
                return m_IsTurn ? stats.GetHighestStat(infoType, m_Secondary) : 
                    stats.GetStat(infoType, m_Secondary);
            }

            // The remaining types read fighter figures directly, and NoDamage and StaminaTotal
            // also honour m_IsTurn. A type matched by neither the enum check nor this switch
            // scores 0.
            switch (m_Type)
            {
                case SparringObjectiveType.HealthValue:
                    return fighter.HealthTotal;
                case SparringObjectiveType.NoDamage:
                    return m_IsTurn ? fighter.NoDamageRecievedHighest : 
                        fighter.NoDamageRecieved;
                case SparringObjectiveType.StaminaTotal:
                    return m_IsTurn ? fighter.StaminaUsedHighest : fighter.StaminaUsed;
                case SparringObjectiveType.StaminaValue:
                    return fighter.LowestStamina;
            }

            return 0;
        }
    }
}

/// <summary>
/// AIInfo
/// </summary>
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Serializable set of tuning numbers for one kind of computer AI. The class declares getters
    /// only, so each value is read from serialized data. CombatData.CreateComputerAi takes the
    /// first AiInfo whose Type equals the requested AiType and passes it to the AI through
    /// SetAiInfo. For AiType.Rand it looks up Hardest instead. If no entry matches, List.Find
    /// yields null, and that null is what the AI receives.
    /// </summary>
    [Serializable]
    public class AiInfo : GameData
    {
        #region Serialise Fields
        /// <summary>
        /// This is the lookup key CombatData matches on. It has no initializer, so an entry that
        /// never sets it holds default(AiType), the enum's zero value. If two entries share a type,
        /// the second is never reached, because Find stops at the first match.
        /// </summary>
        [SerializeField]
        private AiType m_Type;
        
        /// <summary>
        /// Both of these integers start at 0. Nothing in this class bounds them, so any range
        /// checks fall to the code that reads them.
        /// </summary>
        [SerializeField]
        private int m_Rand = 0;

        [SerializeField]
        private int m_PickRange = 0;

        /// <summary>
        /// These form an upper and lower pair, both starting at 1.0f. Nothing here checks that the
        /// upper value is at least the lower one.
        /// </summary>
        [SerializeField]
        private float m_DrawUpperRange = 1.0f;

        [SerializeField]
        private float m_DrawLowerRange = 1.0f;

        /// <summary>
        /// These are three graded stamina multipliers (All, Some, Little) plus a general
        /// StaminaModifier. Each starts at 1.0f, which leaves a value unchanged wherever a reader
        /// multiplies by it.
        /// </summary>
        [SerializeField]
        private float m_AllStaminaModifier = 1.0f;

        [SerializeField]
        private float m_SomeStaminaModifier = 1.0f;

        [SerializeField]
        private float m_LittleStaminaModifier = 1.0f;

        [SerializeField]
        private float m_StaminaModifier = 1.0f;

        /// <summary>
        /// The bluff settings are a base value, then a max-damage threshold for self and one for
        /// the opponent, each followed by its own weight field. The stamina boundary and its weight
        /// sit between the two thresholds. All of them start at 0.
        /// </summary>
        [SerializeField]
        private int m_BluffBase = 0;

        [SerializeField]
        private int m_BluffSelfMaxDamage = 0;

        [SerializeField]
        private int m_BluffSelfMaxDamageWeight = 0;

        [SerializeField]
        private int m_StaminaBoundary = 0;

        [SerializeField]
        private int m_StaminaBoundaryWeight = 0;

        [SerializeField]
        private int m_BluffOpponentMaxDamage = 0;

        [SerializeField]
        private int m_BluffOpponentMaxDamageWeight = 0;

        /// <summary>
        /// The overload level and its modifier come first, then the critical, combo and feint
        /// multipliers. All start at 1.0f.
        /// </summary>
        [SerializeField]
        private float m_OverloadLevel = 1.0f;

        [SerializeField]
        private float m_OverloadModifier = 1.0f;

        [SerializeField]
        private float m_CriticalModifier = 1.0f;

        [SerializeField]
        private float m_ComboModifier = 1.0f;

        [SerializeField]
        private float m_FeintModifier = 1.0f;

        /// <summary>
        /// These are integer upper and lower stamina bounds for defense and offense, all starting
        /// at 0. The class does not check that an upper bound exceeds its lower bound.
        /// </summary>
        [SerializeField]
        private int m_DefenseStaminaUpper = 0;

        [SerializeField]
        private int m_DefenseStaminaLower = 0;

        [SerializeField]
        private int m_OffenseStaminaUpper = 0;

        [SerializeField]
        private int m_OffenseStaminaLower = 0;

        [SerializeField]
        private float m_OffenseModifier = 1.0f;

        [SerializeField]
        private float m_DefenseModifier = 1.0f;

        /// <summary>
        /// This factor is kept separate from m_DefenseModifier, so each can be tuned on its own.
        /// </summary>
        [SerializeField]
        private float m_DefenseNoOffenseModifier = 1.0f;

        /// <summary>
        /// There is one multiplier per counter category, each starting at 1.0f. The opponent group
        /// further down repeats the categories Evade, Counter, Harden, Stun, Submission and
        /// Takedown, and adds Critical and Combo.
        /// </summary>
        [SerializeField]
        private float m_CounterEvade = 1.0f;

        [SerializeField]
        private float m_CounterCounter = 1.0f;

        [SerializeField]
        private float m_CounterHarden = 1.0f;

        [SerializeField]
        private float m_CounterStun = 1.0f;

        [SerializeField]
        private float m_CounterSubmission = 1.0f;

        [SerializeField]
        private float m_CounterTakedown = 1.0f;

        /// <summary>
        /// The four priority lists have no initializer in code, unlike the scalar fields. Their
        /// getters return the result of the Clone extension rather than the field itself.
        /// </summary>
        [SerializeField]
        private List<string> m_PriorityId;

        [SerializeField]
        private List<BodyPart> m_PriorityTarget;

        [SerializeField]
        private List<Discipline> m_PriorityDiscipline;

        [SerializeField]
        private List<SecondaryType> m_PrioritySecondary;

        /// <summary>
        /// This value and its weight are integers starting at 0. They are paired like the bluff
        /// threshold and weight fields.
        /// </summary>
        [SerializeField]
        private int m_PriorityValue = 0;
        
        [SerializeField]
        private int m_PriorityWeight = 0;

        //opponent ai
        [SerializeField]
        private float m_OpponentCritical = 1.0f;

        [SerializeField]
        private float m_OpponentEvade = 1.0f;

        [SerializeField]
        private float m_OpponentCombo = 1.0f;

        [SerializeField]
        private float m_OpponentCounter = 1.0f;

        [SerializeField]
        private float m_OpponentHarden = 1.0f;

        [SerializeField]
        private float m_OpponentStun = 1.0f;

        [SerializeField]
        private float m_OpponentSubmission = 1.0f;

        [SerializeField]
        private float m_OpponentTakedown = 1.0f;
        #endregion


        #region accessor

        /// <summary>
        /// CombatData.CreateComputerAi compares this against the requested type to decide which
        /// entry tunes a new AI.
        /// </summary>
        public AiType Type
        {
            get { return m_Type; }
        }

        public int Rand
        {
            get { return m_Rand; }
        }

        public int PickRange
        {
            get { return m_PickRange; }
        }

        public int BluffBase
        {
            get { return m_BluffBase; }
        }
        
        public int BluffSelfMaxDamage
        {
            get { return m_BluffSelfMaxDamage; }
        }

        public int BluffSelfMaxDamageWeight
        {
            get { return m_BluffSelfMaxDamageWeight; }
        }

        public int StaminaBoundary
        {
            get { return m_StaminaBoundary; }
        }

        public int StaminaBoundaryWeight
        {
            get { return m_StaminaBoundaryWeight; }
        }

        public int BluffOpponentMaxDamage
        {
            get { return m_BluffOpponentMaxDamage; }
        }

        public int BluffOpponentMaxDamageWeight
        {
            get { return m_BluffOpponentMaxDamageWeight; }
        }

        public int DefenseStaminaUpper
        {
            get { return m_DefenseStaminaUpper; }
        }

        public int DefenseStaminaLower
        {
            get { return m_DefenseStaminaLower; }
        }

        public int OffenseStaminaUpper
        {
            get { return m_OffenseStaminaUpper; }
        }

        public int OffenseStaminaLower
        {
            get { return m_OffenseStaminaLower; }
        }

        /// <summary>
        /// The same Clone pattern is used by all four priority list getters.
        /// </summary>
        public List<string> PriorityId
        {
            get { return m_PriorityId.Clone(); }
        }

        public List<BodyPart> PriorityTarget
        {
            get { return m_PriorityTarget.Clone(); }
        }

        public List<Discipline> PriorityDiscipline
        {
            get { return m_PriorityDiscipline.Clone(); }
        }

        public List<SecondaryType> PrioritySecondary
        {
            get { return m_PrioritySecondary.Clone(); }
        }

        public int PriorityValue
        {
            get { return m_PriorityValue; }
        }

        public int PriorityWeight
        {
            get { return m_PriorityWeight; }
        }

        public float DrawUpperRange
        {
            get { return m_DrawUpperRange; }
        }

        public float DrawLowerRange
        {
            get { return m_DrawLowerRange; }
        }

        public float AllStaminaModifier
        {
            get { return m_AllStaminaModifier; }
        }

        public float SomeStaminaModifier
        {
            get { return m_SomeStaminaModifier; }
        }

        public float LittleStaminaModifier
        {
            get { return m_LittleStaminaModifier; }
        }

        public float StaminaModifier
        {
            get { return m_StaminaModifier; }
        }

        public float OverloadLevel
        {
            get { return m_OverloadLevel; }
        }

        public float OverloadModifier
        {
            get { return m_OverloadModifier; }
        }

        public float CriticalModifier
        {
            get { return m_CriticalModifier; }
        }

        public float ComboModifier
        {
            get { return m_ComboModifier; }
        }

        public float FeintModifier
        {
            get { return m_FeintModifier; }
        }

        public float OffenseModifier
        {
            get { return m_OffenseModifier; }
        }

        public float DefenseModifier
        {
            get { return m_DefenseModifier; }
        }

        public float DefenseNoOffenseModifier
        {
            get { return m_DefenseNoOffenseModifier; }
        }

        public float CounterEvade
        {
            get { return m_CounterEvade; }
        }

        public float CounterCounter
        {
            get { return m_CounterCounter; }
        }

        public float CounterHarden
        {
            get { return m_CounterHarden; }
        }

        public float CounterStun
        {
            get { return m_CounterStun; }
        }

        public float CounterSubmission
        {
            get { return m_CounterSubmission; }
        }

        public float CounterTakedown
        {
            get { return m_CounterTakedown; }
        }

        public float OpponentCritical
        {
            get { return m_OpponentCritical; }
        }

        public float OpponentEvade
        {
            get { return m_OpponentEvade; }
        }
        
        public float OpponentCombo
        {
            get { return m_OpponentCombo; }
        }

        public float OpponentCounter
        {
            get { return m_OpponentCounter; }
        }

        public float OpponentHarden
        {
            get { return m_OpponentHarden; }
        }

        public float OpponentStun
        {
            get { return m_OpponentStun; }
        }

        public float OpponentSubmission
        {
            get { return m_OpponentSubmission; }
        }

        public float OpponentTakedown
        {
            get { return m_OpponentTakedown; }
        }


        #endregion

    }
}

/*
 * Serialised rules for one match: round and turn limits, coin toss, starting cage positions,
 * health and stamina per side, draw types, fixed skill lists, AI order, AI type and behaviour, and
 * whether takedowns are allowed. Combat starts take one of these from story nodes, sparring
 * sessions or the two factory methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class MatchInfo : GameData
    {
        [SerializeField] private int m_RoundCount;
        [SerializeField] private int m_TurnCount;
        [SerializeField] private CoinStatus m_CoinToss;
        [SerializeField] private CagePosition m_PlayerPos;
        [SerializeField] private CagePosition m_OpponentPos;
        [SerializeField] private int m_PlayerHealth;
        [SerializeField] private int m_PlayerStartStamina;
        [SerializeField] private int m_PlayerMaxStamina;
        [SerializeField] private int m_OpponentHealth;
        [SerializeField] private int m_OpponentStartStamina;
        [SerializeField] private int m_OpponentMaxStamina;
        [SerializeField] private DrawType m_PlayerDrawType;
        [SerializeField] private DrawType m_OpponentDrawType;
        [SerializeField] private AiOrder m_OpponentOrder;
        [SerializeField] private List<LevelledSkill> m_PlayerSkills;
        [SerializeField] private List<LevelledSkill> m_OpponentSkills;
        [SerializeField] private AiType m_AiType;
        [SerializeField] private bool m_AllowTakedown;
        [SerializeField] private string m_AiBehaviour;

        /// <summary>
        /// Defaults are 3 rounds of 8 turns, both fighters standing, a random coin toss, Basic
        /// draws and takedowns allowed. m_AiType is never assigned here and keeps the enum's
        /// default value unless data is deserialised over it.
        /// </summary>
        public MatchInfo()
        {
            m_Id = "mi0";
            m_PlayerHealth = 0;
            m_OpponentHealth = 0;
            m_RoundCount = 3;
            m_TurnCount = 8;
            m_PlayerPos = CagePosition.Standing;
            m_OpponentPos = CagePosition.Standing;
            m_PlayerSkills = new List<LevelledSkill>();
            m_OpponentSkills = new List<LevelledSkill>();
            m_CoinToss = CoinStatus.Random;
            m_OpponentOrder = new AiOrder();
            m_PlayerDrawType = DrawType.Basic;
            m_OpponentDrawType = DrawType.Basic;
            m_AllowTakedown = true;
            m_AiBehaviour = "ais3";
        }

        public int RoundCount { get { return m_RoundCount; } }

        /// <summary>
        /// Any stored turn count of 0 or less means unlimited, reported as int.MaxValue. For
        /// example, 0 gives int.MaxValue, while 8 gives 8.
        /// </summary>
        public int TurnCount { get { return IsInfiniteTurns ? int.MaxValue : m_TurnCount; } }

        public bool IsInfiniteTurns { get { return m_TurnCount <= 0; } }

        public CoinStatus CoinStatus { get { return m_CoinToss; } }

        public CagePosition PlayerPos { get { return m_PlayerPos; } }

        public CagePosition OpponentPos { get { return m_OpponentPos; } }

        public int PlayerHealth { get { return m_PlayerHealth; } }

        public int PlayerStartStamina { get { return m_PlayerStartStamina; } }

        public int PlayerMaxStamina { get { return m_PlayerMaxStamina; } }

        public int OpponentHealth { get { return m_OpponentHealth; } }

        public int OpponentStartStamina { get { return m_OpponentStartStamina; } }

        public int OpponentMaxStamina { get { return m_OpponentMaxStamina; } }

        public DrawType PlayerDrawType { get { return m_PlayerDrawType; } }

        public DrawType OpponentDrawType { get { return m_OpponentDrawType; } }

        public AiOrder OpponentOrder { get { return m_OpponentOrder; } }

        public AiType AiType { get { return m_AiType; } }

        public bool AllowTakedown { get { return m_AllowTakedown; } }

        public string Style { get { return m_AiBehaviour; } }

        /// <summary>
        /// The object initialiser runs after the constructor, so only the draw types change. Every
        /// other default, including the 3 rounds of 8 turns, is kept.
        /// </summary>
        public static MatchInfo PracticeInfo()
        {
            return new MatchInfo
            {
                m_PlayerDrawType = DrawType.Deck,
                m_OpponentDrawType = DrawType.Deck,
            };
        }

        /// <summary>
        /// Sets health to 40 and max stamina to 15 for both sides, with deck draws. Start stamina
        /// is left at its zero default.
        /// </summary>
        public static MatchInfo PvpInfo()
        {
            return new MatchInfo
            {
                m_PlayerHealth = 40,
                m_OpponentHealth = 40,
                m_PlayerMaxStamina = 15,
                m_OpponentMaxStamina = 15,
                m_PlayerDrawType = DrawType.Deck,
                m_OpponentDrawType = DrawType.Deck
            };
        }

        /// <summary>
        /// Turns the serialised levelled entries into plain skills through LevelledSkill.GetSkills.
        /// The opponent version below does the same for the opponent's list.
        /// </summary>
        public List<Skill> GetPlayerSkills()
        {
            return LevelledSkill.GetSkills(m_PlayerSkills);
        }

        public List<Skill> GetOpponentSkills()
        {
            return LevelledSkill.GetSkills(m_OpponentSkills);
        }
    }
}

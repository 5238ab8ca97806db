/*
 * DataHolder is a serializable bundle of inspector-assigned references to the thirteen game data
 * sets. It exposes each one through a read-only property. Data.InitialiseData copies every
 * property into the singleton before any linking runs, so a slot left unassigned here reaches Data
 * as null.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {

    [Serializable]
    public class DataHolder
    {
        [SerializeField]
        private AchievementData m_Achievements;
        [SerializeField]
        private AudioData m_Audio;
        [SerializeField]
        private CombatData m_Combat;
        [SerializeField]
        private FighterData m_Fighter;
        [SerializeField]
        private QuestData m_Quests;
        [SerializeField]
        private RewardData m_Reward;
        [SerializeField]
        private SkillData m_Skills;
        [SerializeField]
        private SponsorData m_Sponsors;
        [SerializeField]
        private StockData m_Stock;
        [SerializeField]
        private StoryData m_Story;
        [SerializeField]
        private TeamData m_Team;
        [SerializeField]
        private TrainingData m_Training;
        [SerializeField]
        private TutorialData m_Tutorial;

        #region Properties

        public AchievementData Achievements { get { return m_Achievements; } }
        public AudioData Audio { get { return m_Audio; } }
        public CombatData Combat { get { return m_Combat; } }
        public FighterData Fighter { get { return m_Fighter; } }
        public QuestData Quests { get { return m_Quests; } }
        /// <summary>
        /// The property names Reward and Team are singular here, while Data exposes them as Rewards
        /// and Teams.
        /// </summary>
        public RewardData Reward { get { return m_Reward; } }
        public SkillData Skills { get { return m_Skills; } }
        public SponsorData Sponsors { get { return m_Sponsors; } }
        public StockData Stock { get { return m_Stock; } }
        public StoryData Story { get { return m_Story; } }
        public TeamData Team { get { return m_Team; } }
        public TrainingData Training { get { return m_Training; } }
        public TutorialData Tutorial { get { return m_Tutorial; } }

        #endregion
    }

}

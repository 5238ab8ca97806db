/*
 * Holds references to fifteen separately serialized data sets so they can travel as one serialized
 * object. Each set sits in a private serialized field and is exposed through a read-only property.
 * The properties hand back the stored reference unchanged; there is no lazy loading and no linking
 * here.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class DataHolder {

    [SerializeField]
    private AchievementData m_Achievements;
    [SerializeField]
    private AudioData m_Audio;
    /// <summary>
    /// FormerlySerializedAs lets data saved under the old field name m_AI still load into m_Ai
    /// after the rename. Removing the attribute would leave that older data unassigned.
    /// </summary>
    [SerializeField]
	[FormerlySerializedAs("m_AI")]
    private AIData m_Ai;
    [SerializeField]
    private CombatData m_Combat;
    [SerializeField]
    private FighterData m_Fighter;
    [SerializeField]
    private LeaderboardData m_Leaderboard;
    [SerializeField]
    private LeagueData m_Leagues;
    [SerializeField]
    private RewardData m_Reward;
    [SerializeField]
    private SkillData m_Skills;
    [SerializeField]
    private SponsorData m_Sponsor;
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

    /// <summary>
    /// Every getter below returns the serialized field itself, so callers share the one instance
    /// held here.
    /// </summary>
    public AchievementData Achievements {
        get {
            return m_Achievements;
        }
    }

    public AIData Ai{
        get {
            return m_Ai;
        }
    }

    public AudioData Audio{
        get {
            return m_Audio;
        }
    }

    public CombatData Combat{
        get {
            return m_Combat;
        }
    }

    public FighterData Fighter{
        get {
            return m_Fighter;
        }
    }

    public LeaderboardData Leaderboard{
        get {
            return m_Leaderboard;
        }
    }

    public LeagueData Leagues {
        get {
            return m_Leagues;
        }
    }

    public RewardData Reward {
        get {
            return m_Reward;
        }
    }

    public SkillData Skills {
        get {
            return m_Skills;
        }
    }

    public SponsorData Sponsor {
        get {
            return m_Sponsor;
        }
    }

    public StockData Stock {
        get {
            return m_Stock;
        }
    }

    public StoryData Story {
        get {
            return m_Story;
        }
    }

    public TeamData Team {
        get {
            return m_Team;
        }
    }

    public TrainingData Training {
        get {
            return m_Training;
        }
    }

    public TutorialData Tutorial {
        get {
            return m_Tutorial;
        }
    }
}

/*
 * Holds serialized settings for moves, particles, forces and matches, which Unity's serializer
 * fills from saved data and which game code reads through getters only, since no member here has a
 * setter. ExtraMoveInfo groups a move's tags, camera, particle, body part and flags, and
 * ParticleInfo supplies the particle part. MatchInfo holds one match's round, turn, health,
 * stamina, draw and AI settings. It keeps move ids as strings and resolves them into Skill objects
 * on each call through the shared Data singleton, so that data must be loaded before
 * GetPlayerSkills or GetOpponentSkills is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ExtraMoveInfo : GameData
{
    [SerializeField]
    private List<string> m_Tags;
    [SerializeField]
    private CameraInfo m_Camera;
    [SerializeField]
    private ParticleInfo m_Particle;
    [SerializeField]
    private bool m_IsSpecialDefense;
    [SerializeField]
    private Locations m_OffensePart;
    [SerializeField]
    private bool m_IsStarting;
    [SerializeField]
    private bool m_ShouldScale;

    public List<string> Tags
    {
        get { return m_Tags; }
    }

    public CameraInfo Camera
    {
        get { return m_Camera; }
    }

    public ParticleInfo Particle
    {
        get { return m_Particle; }
    }

    public bool IsSpecialDefense
    {
        get { return m_IsSpecialDefense; }
    }

    public Locations OffensePart
    {
        get { return m_OffensePart; }
    }

    public bool IsStarting
    {
        get { return m_IsStarting; }
    }

    public bool ShouldScale
    {
        get { return m_ShouldScale; }
    }
}

[Serializable]
public class ForceInfo
{
    [SerializeField]
    private float m_Rotation;
    [SerializeField]
    private float m_Distance;

    /// <summary>
    /// Both values start at zero, which is also the float default; values read by Unity's
    /// serializer replace them after construction.
    /// </summary>
    public ForceInfo()
    {
        m_Rotation = 0;
        m_Distance = 0;
    }

    public float Rotation
    {
        get { return m_Rotation; }
    }

    public float Distance
    {
        get { return m_Distance; }
    }
}

[Serializable]
public class MatchInfo : GameData
{
    [SerializeField]
    private float m_RoundDuration;
    [SerializeField]
    private int m_RoundCount;
    [SerializeField]
    private int m_TurnCount;

    [SerializeField]
    private CoinStatus m_CoinToss;

    [SerializeField]
    private CagePosition m_PlayerPos;
    [SerializeField]
    private CagePosition m_OpponentPos;

    [SerializeField]
    private int m_PlayerHealth;
    [SerializeField]
    private int m_PlayerStartStamina;
    [SerializeField]
    private int m_PlayerMaxStamina;

    [SerializeField]
    private int m_OpponentHealth;
    [SerializeField]
    private int m_OpponentStartStamina;
    [SerializeField]
    private int m_OpponentMaxStamina;

    [SerializeField]
    private DrawType m_PlayerDrawType;
    [SerializeField]
    private DrawType m_OpponentDrawType;

    [SerializeField]
    private AiOrder m_OpponentOrder;

    [SerializeField]
    private List<string> m_PlayerMoves;
    [SerializeField]
    private List<string> m_OpponentMoves;

    [SerializeField]
    private AiType m_AiType;

    [SerializeField]
    private bool m_AllowTakedown;

    [SerializeField]
    private string m_AiBehaviour;

    /// <summary>
    /// Gives the match id "mi0", a round duration of 300, 3 rounds, 8 turns, both fighters
    /// standing, a random coin toss, basic draw types, takedowns allowed and the "ais3" behaviour
    /// string. Health is set to 0 and the stamina fields and m_AiType keep their zero defaults
    /// unless serialized data supplies them.
    /// </summary>
    public MatchInfo()
    {
        m_Id = "mi0";
        m_PlayerHealth = 0;
        m_OpponentHealth = 0;
        m_RoundDuration = 300;
        m_RoundCount = 3;
        m_TurnCount = 8;
        m_PlayerPos = CagePosition.Standing;
        m_OpponentPos = CagePosition.Standing;
        m_PlayerMoves = new List<string>();
        m_OpponentMoves = new List<string>();
        m_CoinToss = CoinStatus.Random;
        m_OpponentOrder = new AiOrder();
        m_PlayerDrawType = DrawType.Basic;
        m_OpponentDrawType = DrawType.Basic;

        m_AllowTakedown = true;
        m_AiBehaviour = "ais3";
    }

    public float RoundDuration
    {
        get { return m_RoundDuration; }
    }

    public int RoundCount
    {
        get { return m_RoundCount; }
    }

    /// <summary>
    /// A stored count of zero or less means no turn limit, reported as int.MaxValue so comparisons
    /// against it never hit the limit; for example m_TurnCount 0 gives IsInfiniteTurns true and
    /// TurnCount 2147483647, while 8 gives 8.
    /// </summary>
    public int TurnCount
    {
        get { return IsInfiniteTurns ? int.MaxValue : m_TurnCount; }
    }

    public bool IsInfiniteTurns
    {
        get { return m_TurnCount <= 0; }
    }

    public CoinStatus CoinStatus
    {
        get { return m_CoinToss; }
    }

    public CagePosition PlayerPos
    {
        get { return m_PlayerPos; }
    }

    public CagePosition OpponentPos
    {
        get { return m_OpponentPos; }
    }

    public int PlayerHealth
    {
        get { return m_PlayerHealth; }
    }

    public int PlayerStartStamina
    {
        get { return m_PlayerStartStamina; }
    }

    public int PlayerMaxStamina
    {
        get { return m_PlayerMaxStamina; }
    }

    public int OpponentHealth
    {
        get { return m_OpponentHealth; }
    }

    public int OpponentStartStamina
    {
        get { return m_OpponentStartStamina; }
    }

    public int OpponentMaxStamina
    {
        get { return m_OpponentMaxStamina; }
    }

    public DrawType PlayerDrawType
    {
        get { return m_PlayerDrawType; }
    }

    public DrawType OpponentDrawType
    {
        get { return m_OpponentDrawType; }
    }

    public AiOrder OpponentOrder
    {
        get { return m_OpponentOrder; }
    }

    public AiType AiType
    {
        get { return m_AiType; }
    }

    public bool AllowTakedown
    {
        get { return m_AllowTakedown; }
    }

    /// <summary>
    /// Returns the stored behaviour string, named differently from its field.
    /// </summary>
    public string Style
    {
        get { return m_AiBehaviour; }
    }

    /// <summary>
    /// Builds the result on every call by passing the stored move ids to the shared skill data; how
    /// ids with no matching skill are handled is decided by FindAllSkills.
    /// </summary>
    public List<Skill> GetPlayerSkills()
    {
        return Singleton<Data>.Instance.Skills.FindAllSkills(m_PlayerMoves);
    }

    public List<Skill> GetOpponentSkills()
    {
        return Singleton<Data>.Instance.Skills.FindAllSkills(m_OpponentMoves);
    }
}

[Serializable]
public class ParticleInfo
{
    [SerializeField]
    private ParticleType m_Type;
    [SerializeField]
    private List<Locations> m_AttachPoints;
    [SerializeField]
    private List<Vector3> m_Offsets;
    [SerializeField]
    private List<float> m_ImpactTimes;

    public ParticleType Type
    {
        get { return m_Type; }
    }

    public List<Locations> AttachPoints
    {
        get { return m_AttachPoints; }
    }

    public List<Vector3> Offsets
    {
        get { return m_Offsets; }
    }

    public List<float> ImpactTimes
    {
        get { return m_ImpactTimes; }
    }
}

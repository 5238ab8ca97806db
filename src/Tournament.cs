/*
 * Describes one tournament: entry cost, eligibility requirements (fighter level, discipline belt,
 * team), the tournaments it leads to, presentation settings, bracket size and reward ids.
 * LeagueData fills in its fighters and its parents (the tournaments that link to it); other Link
 * calls resolve match data, the champion and rewards. IsUnlocked checks the saved fighter state
 * against these requirements. The cost methods affordability checks and spending to the serialized
 * Cost.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Tournament : GameData, IBurnable {

    #region Serialised Field

    [SerializeField]
    private List<string> m_Reward;
    [SerializeField]
    private Cost m_Cost;

    [SerializeField]
    private TournamentType m_Type;

    [SerializeField]
    private int m_FighterLevel;

    [SerializeField]
    private Discipline m_Discipline;
    [SerializeField]
    private DisciplineBelt m_DisciplineBelt;
    [SerializeField]
    private string m_TrainingSession;
    [SerializeField]
    private string m_Team;
    [SerializeField]
    private string m_Sponsor;

    [SerializeField]
    private List<string> m_LinkedTournaments;

    [SerializeField]
    private ArenaType m_Arena;
    [SerializeField]
    private Brand m_Brand;
    [SerializeField]
    private Referee m_Referee;
    [SerializeField]
    private Announcer m_Announcer;
    [SerializeField]
	private string m_PlayByPlay;

    [SerializeField]
    private int m_WildCards;
    [SerializeField]
    private int m_Size;

    [SerializeField]
    private float m_EntryTime;
    [SerializeField]
    private float m_Cooldown;

    [SerializeField]
    private string m_MatchID;
    [SerializeField]
    private string m_ChampID;

    [SerializeField]
    private Vector2 m_MapPos;

    [SerializeField]
    private int m_NormalCost;
    [SerializeField]
    private int m_ChampCost;
    [SerializeField]
    private int m_SpeedUpCost;
    [SerializeField]
    private List<string> m_FighterIds;

    #endregion

    /// <summary>
    /// Parents is created here because it is not serialized and AddParent expects an existing list.
    /// </summary>
    public Tournament () : base() {
        Parents = new List<string>();
    }

    #region Public Properties

    public List<Reward> Rewards {
        get; private set;
    }

    public Cost Cost {
        get {
            return m_Cost;
        }
    }

    public TournamentType Type {
        get {
            return m_Type;
        }
    }

    public int FighterLevel {
        get {
            return m_FighterLevel;
        }
    }

    public Discipline Discipline {
        get {
            return m_Discipline;
        }
    }

    public DisciplineBelt DisciplineBelt {
        get {
            return m_DisciplineBelt;
        }
    }

    public string TrainingSession {
        get {
            return m_TrainingSession;
        }
    }

    public string Team {
        get {
            return m_Team;
        }
    }

    public string Sponsor {
        get {
            return m_Sponsor;
        }
    }

    /// <summary>
    /// Returns the serialized list itself, so changes made to it by a caller alter this tournament.
    /// </summary>
    public List<string> LinkedTournaments {
        get {
            return m_LinkedTournaments;
        }
    }

    public ArenaType ArenaType {
        get {
            return m_Arena;
        }
    }

    public Brand Brand {
        get {
            return m_Brand;
        }
    }

    public Referee Referee {
        get {
            return m_Referee;
        }
    }

    public Announcer Announcer {
        get {
            return m_Announcer;
        }
    }

	public string PlayByPlay {
		get {
			return m_PlayByPlay;
		}
	}

    public int WildCards {
        get {
            return m_WildCards;
        }
    }

    public int Size {
        get {
            return m_Size;
        }
    }

    public float EntryTime {
        get {
            return m_EntryTime;
        }
    }

    public float Cooldown {
        get {
            return m_Cooldown;
        }
    }

    public string ChampID {
        get {
            return m_ChampID;
        }
    }

    public Vector2 MapPosition {
        get {
            return m_MapPos;
        }
    }

    /// <summary>
    /// One more than the whole part of log2 of the bracket size. A size of 8 gives 3 + 1 = 4
    /// rounds; a size of 12 gives 3 + 1 = 4 as well.
    /// </summary>
    public int NumberOfRounds {
        get {
            return (int)(Mathf.Log(Size, 2)) + 1;
        }
    }

    /// <summary>
    /// A tournament with no onward links counts as the last one in its chain.
    /// </summary>
    public bool IsLastTournament {
        get {
            return LinkedTournaments.Count == 0;
        }
    }

    public List<string> Parents {
        get; private set;
    }

    public MatchInfo MatchInfo {
        get; private set;
    }

    public FighterInfo Champ {
        get; private set;
    }

    public bool HasChamp {
        get {
            return ChampID != string.Empty;
        }
    }

    public int NormalCost {
        get {
            return m_NormalCost;
        }
    }

    public int ChampCost {
        get {
            return m_ChampCost;
        }
    }

    public int SpeedUpCost {
        get {
            return m_SpeedUpCost;
        }
    }

    public List<string> FighterIds {
        get { 
            return m_FighterIds;
        }
    }

    public List<TournamentFighter> Fighters {
        get; private set;
    }

    #endregion

    #region Editor Public Methods

    public void LinkMatchData (List<MatchInfo> list) {

        MatchInfo = list.FindById(m_MatchID);
    }

    public void LinkChamp (List<FighterInfo> infos) {

        // The lookup is skipped when the champion id is empty, which leaves Champ unset.
        if (m_ChampID != string.Empty) {
            Champ = infos.FindById(m_ChampID);
        }
    }

    public void LinkFighters(List<TournamentFighter> infos) {

        // Rebuilt on each call, keeping the order of m_FighterIds and dropping ids with no match.
        Fighters = new List<TournamentFighter>();

        for (int i = 0; i < m_FighterIds.Count; i++) {
            
            var info = infos.FindById(m_FighterIds[i]);

            if (info != null) {
                Fighters.Add(info);
            }
        }
    }

    /// <summary>
    /// Stores parent ids rather than objects, and ignores duplicates, so relinking is harmless.
    /// </summary>
    public void AddParent (Tournament parent) {

        if (!Parents.Contains(parent.Id)) {
            Parents.Add(parent.Id);
        }
    }

    #endregion

    #region Resource Methods

    /// <summary>
    /// Both currency and energy must pass; as written, CanAffordEnergy passes every time.
    /// </summary>
    public bool CanAfford () {

        return CanAffordCurrency() && CanAffordEnergy();
    }

    public bool CanAffordCurrency () {

        return m_Cost.CanAfford();
    }

    public bool CanAffordEnergy () {
        return true;
    }

    public void UseResources () {

        m_Cost.Spend();
    }

    public string GetDisciplineRequirement () {

        // Joins the localised belt and the short discipline name with a comma and a line break.
        return m_DisciplineBelt.ToLocalisedString() + ",\n" + m_Discipline.ToShortLocalisedString();
    }

    #endregion

    #region State Methods

    public bool IsUnlocked () {

        // Each check below rejects on failure; only a tournament that passes all of them is
        // unlocked.
        if (GameState.Fighter.State.Level < m_FighterLevel) {
            return false;
        }

        if (m_Discipline != Discipline.None) {

            // The belt is compared for equality, so only the exact required belt passes this
            // check.
            var belt = GameState.Fighter.Training.GetBelt(m_Discipline);

            if (belt != m_DisciplineBelt) {
                return false;
            }
        }

        if (m_Team != string.Empty) {

            if (m_Team != GameState.Fighter.Team.CurrentTeam.Id) {
                return false;
            }
        }

        // One completed parent is enough. A tournament with no parents skips this check entirely.
        if (Parents.Count > 0) {

            var complete = false;

            for (int i = 0; i < Parents.Count; i++) {

                complete = GameState.Fighter.Leagues.IsTournamentComplete(Parents[i]);
                if (complete) {
                    break;
                }
            }

            if (!complete) {
                return false;
            }
        }

        return true;
    }

    #endregion

    #region Reward Methods

    public void AssignRewards (List<Reward> rewards) {

        // Reward order follows m_Reward with unknown ids removed, so the indexes used by
        // ClaimRewards refer to this filtered list.
        Rewards = new List<Reward>();

        for (int i = 0; i < m_Reward.Count; i++) {

            var reward = rewards.FindById(m_Reward[i]);

            if (reward != null) {
                Rewards.Add(reward);
            }
        }
    }

    /// <summary>
    /// The index must be within Rewards; it selects a single reward to award, not all of them.
    /// </summary>
    public void ClaimRewards (int index) {

        Rewards[index].Award();
    }

    #endregion
}

/*
 * Describes a league: its starting tournament, reward ids, prerequisite leagues, timing values,
 * brand and map. The data catalog calls GetTournaments to collect the tournaments reachable from
 * the start through their links, and AssignRewards to resolve the reward ids. The state methods
 * combine the starting tournament's unlock check with the player's completed leagues to decide
 * whether the league is open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

[Serializable]
public class League : GameData {

    #region Serialised Field

    [SerializeField]
    private List<string> m_Reward;

    [SerializeField]
    private string m_StartingTournament;

    [SerializeField]
    private List<string> m_LeagueCondition;

    [SerializeField]
    private float m_Cooldown;
    [SerializeField]
    private float m_Availability;

    [SerializeField]
    private Brand m_Brand;
    [SerializeField]
    private LeagueMap m_Map;

    #endregion

    #region Public Properties

    public List<Reward> Rewards {
        get; private set;
    }

    public string Starting {
        get {
            return m_StartingTournament;
        }
    }

    public float Cooldown {
        get {
            return m_Cooldown;
        }
    }

    public float Availability {
        get {
            return m_Availability;
        }
    }

    public Brand Brand {
        get {
            return m_Brand;
        }
    }

    public LeagueMap Map {
        get {
            return m_Map;
        }
    }

    /// <summary>
    /// Empty until GetTournaments runs. After that, it holds the tournaments in the order the walk
    /// visited them.
    /// </summary>
    public List<Tournament> Tournaments {
        get; private set;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns the first collected tournament that has no onward links. Because the list is in
    /// visit order, that is the first dead end the walk reached.
    /// </summary>
    public Tournament FinalTournament () {

        for (int i = 0; i < Tournaments.Count; i++) {

            if (Tournaments[i].IsLastTournament) {
                return Tournaments[i];
            }
        }

        return null;
    }

    #endregion

    #region Editor Public Methods

    /// <summary>
    /// Gathers the tournaments by walking LinkedTournaments depth first from the start.
    /// AddTournament skips tournaments already in the list, and the walk does not revisit them, so
    /// a cycle in the links ends.
    /// </summary>
    public void GetTournaments (List<Tournament> tournaments) {

        // Starts a fresh list on every call, so linking again replaces the earlier result instead
        // of appending to it.
        Tournaments = new List<Tournament>();

        // With no starting id, or an id that matches no tournament, the league keeps an empty
        // tournament list.
        if (m_StartingTournament != null) {

            var tournament = tournaments.FindById(m_StartingTournament);

            if (tournament != null) {
                AddTournament(tournament);
                FindTournament(tournaments, tournament);
            }
        }
    }

    /// <summary>
    /// Visits links in list order and goes deep before moving on. If A links to B and C, and B
    /// links to D, the list ends up as A, B, D, C.
    /// </summary>
    void FindTournament (List<Tournament> tournaments, Tournament tournament) {

        for (int i = 0; i < tournament.LinkedTournaments.Count; i++) {

            var linked = tournaments.FindById(tournament.LinkedTournaments[i]);

            if (linked != null && !Tournaments.Contains(linked)) {
                AddTournament(linked);
                FindTournament(tournaments, linked);
            }
        }
    }

    void AddTournament (Tournament tournament) {

        if (!Tournaments.Contains(tournament)) {
            Tournaments.Add(tournament);
        }
    }

    #endregion

    #region State Methods

    /// <summary>
    /// Open only when the starting tournament is unlocked and every prerequisite league is
    /// complete.
    /// </summary>
    public bool IsUnlocked () {

        var tournament = Singleton<Data>.Instance.Leagues.GetTournament(m_StartingTournament);
        var unlocked = tournament.IsUnlocked();

        if (unlocked) {
            return !IsLockedByLeague();
        }

        return unlocked;
    }

    /// <summary>
    /// Reports locked if any required league id is missing from the player's completed leagues. An
    /// empty condition list never locks the league.
    /// </summary>
    public bool IsLockedByLeague () {

        var leagues = GameState.Fighter.Leagues.CompletedLeagues;

        for (int i = 0; i < m_LeagueCondition.Count; i++) {

            if (!leagues.Contains(m_LeagueCondition[i])) {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Reward Methods

    public void AssignRewards (List<Reward> rewards) {

        // Unknown reward ids are skipped, and the list is rebuilt on each call.
        Rewards = new List<Reward>();

        for (int i = 0; i < m_Reward.Count; i++) {

            var reward = rewards.FindById(m_Reward[i]);

            if (reward != null) {
                Rewards.Add(reward);
            }
        }
    }

    public void ClaimRewards () {

        for (int i = 0; i < Rewards.Count; i++) {
            Rewards[i].Award();
        }
    }

    #endregion
}

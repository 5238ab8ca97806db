/*
 * Central catalog of leagues, tournaments and tournament fighters, stored as a ScriptableObject.
 * When it is enabled, it links each league to its reachable tournaments, gives each tournament its
 * fighters, and records on each tournament the tournaments that link to it, which
 * Tournament.IsUnlocked uses as parents. Match data, champions and rewards are not linked in
 * OnEnable; they need their own Link calls from outside. Lookups search the serialized lists by
 * id.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

public class LeagueData : ScriptableObject {

    #region Serialised Field

    [SerializeField]
    private List<League> m_Leagues;

    [SerializeField]
    private List<Tournament> m_Tournaments;

    [SerializeField]
    private List<TournamentFighter> m_Fighters;

    #endregion

    #region Public Properties

    public List<Tournament> Tournaments {
        get {
            return m_Tournaments.Clone();
        }
    }

    public List<League> Leagues {
        get {
            return m_Leagues.Clone();
        }
    }

    public List<TournamentFighter> Fighters {
        get {
            return m_Fighters.Clone();
        }
    }

    #endregion

    #region Unity Messages

    /// <summary>
    /// The three steps rebuild state that is not serialized. AddParent skips duplicates, so running
    /// this again does not repeat parent ids.
    /// </summary>
    void OnEnable () {

        LinkTournaments();
        LinkFighters();
        SetTournamentParents();
    }

    #endregion

    #region Public Methods

    public Tournament GetTournament (string id) {
        return m_Tournaments.FindById(id);         
    }

    public League GetLeague (string id) {
        return m_Leagues.FindById(id);
    }

    #endregion

    #region Editor Public Methods

    public void LinkMatchData (List<MatchInfo> list) {

        m_Tournaments.ForEach(obj => obj.LinkMatchData(list));
    }

    public void LinkChamps (List<FighterInfo> infos) {

        m_Tournaments.ForEach(obj => obj.LinkChamp(infos));
    }

    public void LinkFighters () {

        for (int i = 0; i < m_Tournaments.Count; i++) {
            m_Tournaments[i].LinkFighters(m_Fighters);
        }
    }

    public void LinkTournaments () {

        for (int i = 0; i < m_Leagues.Count; i++) {
            m_Leagues[i].GetTournaments(m_Tournaments);
        }
    }

    /// <summary>
    /// Reverses the links: if tournament X lists Y in LinkedTournaments, Y gets X's id as a parent.
    /// Links to unknown ids are ignored.
    /// </summary>
    public void SetTournamentParents () {

        for (int i = 0; i < m_Tournaments.Count; i++) {

            for (int j = 0; j < m_Tournaments[i].LinkedTournaments.Count; j++) {

                var tournament = m_Tournaments.FindById(m_Tournaments[i].LinkedTournaments[j]);

                if (tournament != null) {
                    tournament.AddParent(m_Tournaments[i]);
                }
            }
        }
    }

    /// <summary>
    /// Depends on LinkTournaments having filled each league's Tournaments. Returns the first league
    /// whose collected tournaments include the id, or null if none does.
    /// </summary>
    public League GetLeagueByTournament (string id) {

        for (int i = 0; i < Leagues.Count; i++) {

            var tournament = Leagues[i].Tournaments.FindById(id);

            if (tournament != null) {
                return Leagues[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Leagues and tournaments each resolve their own reward id lists against the same reward
    /// catalog.
    /// </summary>
    public void LinkRewards (List<Reward> rewards) {

        m_Leagues.ForEach(obj => obj.AssignRewards(rewards));
        m_Tournaments.ForEach(obj => obj.AssignRewards(rewards));
    }

    #endregion

    public TournamentFighter GetFighter(string id)
    {
        return m_Fighters.FindById(id);
    }
}

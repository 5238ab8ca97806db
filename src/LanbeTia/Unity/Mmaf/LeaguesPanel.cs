/*
 * Lists the leagues and the tournaments side by side. Show uses a Task counting three increments,
 * so the caller's callback waits for the transition, the league tiles and the tournament tiles.
 * Leagues are fetched from the server only once and then cached in m_Leagues. Tile taps and the
 * friends button are passed on as events for the owner to act on.
 */
using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    public class LeaguesPanel : RankingsPanel
    {
        #region Variables

        public event Action TournamentSelected = delegate { };
        public event Action LeagueSelected = delegate { };
        public event Action FriendSelected = delegate { };

        TournamentTilePanel m_TournamentPanel;
        LeagueTilePanel m_LeaguePanel;

        List<LeaderboardLeague> m_Leagues;
        #endregion

        #region Monobehaviours

        protected override void Awake()
        {
            base.Awake();

            m_TournamentPanel = m_Transform.GetComponentInChildren<TournamentTilePanel>();
            m_TournamentPanel.Selected += OnTournamentSelected;

            m_LeaguePanel = m_Transform.GetComponentInChildren<LeagueTilePanel>();
            m_LeaguePanel.Selected += OnLeagueSelected;

            // An empty list here means the leagues have not been fetched yet.
            m_Leagues = new List<LeaderboardLeague>();
        }
        #endregion

        #region Public Methods

        public override void Show(TransitionDirection direction, Action callback)
        {
            var task = new Task(3, callback);
            base.Show(direction, task.Increment);
            PopulateLeagues(task.Increment);
            PopulateTournament(task.Increment);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The fail callback is the same as the success callback, so Show still completes if the
        /// request fails. Later calls reuse the cached list.
        /// </summary>
        void PopulateLeagues(Action callback)
        {
            if (m_Leagues.Count == 0)
            {
                Kimura.Instance.GetLeaderboardLeagues(
                    leagues =>
                    {
                        // Drops the league whose id is "a", which is index 0 under GetLeagueIndex.
                        leagues.RemoveAll(l => l.Id == "a");
                        m_Leagues = leagues;
                        // Appends a league built from id "e" (index 4) with no prizes and both
                        // point limits at 0, placed after the server's leagues.
                        m_Leagues.Add(LeaderboardLeague.Fake());
                        m_LeaguePanel.Populate(m_Leagues, TransitionDirection.Forward, callback);
                    }, callback);
            }
            else
            {
                m_LeaguePanel.Populate(m_Leagues, TransitionDirection.Forward, callback);
            }
        }

        /// <summary>
        /// Tournaments come from the base panel. While the user is in the proving stage, no
        /// tournament tiles are shown and the callback is invoked directly.
        /// </summary>
        void PopulateTournament(Action callback)
        {
            GetTournaments(() =>
                {
                    if (!GameState.User.Leaderboard.IsProving)
                    {
                        m_TournamentPanel.Populate(m_Tournaments, TransitionDirection.Forward, callback);
                    }
                    else
                    {
                        m_TournamentPanel.DestroyTiles();
                        callback.AttemptInvoke();
                    }
                });
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// Each selection handler ignores which tile was tapped and just raises the matching event.
        /// </summary>
        void OnTournamentSelected(TournamentTile tile)
        {
            TournamentSelected.AttemptInvoke();
        }

        void OnLeagueSelected(LeagueTile tile)
        {
            LeagueSelected.AttemptInvoke();
        }

        public void OnBtnFriends(Interaction eventData)
        {
            FriendSelected.AttemptInvoke();
        }
        #endregion
    }
}

/*
 * Shows the rankings board in one of three modes (Leagues, Friends, Tournament), chosen by Type.
 * Show starts the base transition and a data load side by side, and a Task counting two increments
 * joins them before OnPanelShown plays rank or league change effects and the caller's callback
 * runs. PopulateLeaderboard joins the titles and the server's user list the same way.
 * GetLeaderboardTypeHandler maps Type to the server request. Tournament mode reads the first entry
 * of the inherited m_Tournaments. Tapping another player's tile leads to friend-request dialogs,
 * and the header buttons raise events for the owner to handle.
 */
using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LeaderboardPanel : RankingsPanel
    {
        #region Variables

        /// <summary>
        /// Each event starts with an empty delegate, so raising it with no subscribers does nothing
        /// instead of failing.
        /// </summary>
        public event Action TournamentFight = delegate { };
        public event Action LobbyFight = delegate { };
        public event Action ShowLeaguesPanel = delegate { };

        /// <summary>
        /// League-promotion effect; it plays and then hides itself after the league-change dialog
        /// closes.
        /// </summary>
        [SerializeField]
        UiEffect m_FxLeagues;

        [SerializeField]
        UiEffect m_FxBtnLeagues;

        [SerializeField]
        UiEffect m_FxBtnFriends;

        [SerializeField]
        LeaderboardSprites m_BoardTitles;

        [SerializeField]
        LeaderboardSprites m_ScoreTitles;

        /// <summary>
        /// Scrolling list of every returned user; the player's own tile is kept separately in
        /// m_PlayerTile.
        /// </summary>
        LeaderboardTilePanel m_LeaderboardPanel;
        LeaderboardTile m_PlayerTile;
        TournamentTimer m_TournamentTimer;

        Image m_ImgScoreTitle;
        Image m_ImgBoardTitle;
        Text m_TxtScoreSummary;
        Text m_TxtScoreTitle;
        Text m_TxtBoardTitle;
        Text m_TxtInfo;

        /// <summary>
        /// Reward preview, shown only in Tournament mode when the player's percentile earns a
        /// currency prize.
        /// </summary>
        TournamentRewardItem m_Reward;
        #endregion

        #region Properties

        /// <summary>
        /// Decides the title art, the server request and which fight event the fight button raises.
        /// </summary>
        public LeaderboardType Type { get; private set; }
        #endregion

        #region Monobehaviour

        protected override void Awake()
        {
            base.Awake();

            m_LeaderboardPanel = m_Transform.GetComponentInChildren<LeaderboardTilePanel>();
            m_PlayerTile = m_Transform.FindComponent<LeaderboardTile>("Board/Player");
            m_TournamentTimer = m_Transform.FindComponent<TournamentTimer>("Board/BoardTitle/Timer");

            m_ImgScoreTitle = m_Transform.FindComponent<Image>("Board/ScoreTitle/ImgBg");
            m_ImgBoardTitle = m_Transform.FindComponent<Image>("Board/BoardTitle/ImgBg");
            m_TxtScoreSummary = m_Transform.FindComponent<Text>("Board/ScoreTitle/TxtSummary");
            m_TxtScoreTitle = m_Transform.FindComponent<Text>("Board/ScoreTitle/TxtTitle");
            m_TxtBoardTitle = m_Transform.FindComponent<Text>("Board/BoardTitle/TxtTitle");
            m_TxtInfo = m_Transform.FindComponent<Text>("Board/TxtInfo");
            m_Reward = m_Transform.FindComponent<TournamentRewardItem>("Reward");

            // Tapping any list tile may open the add-friend flow; tapping the player's own tile
            // scrolls the list to it.
            m_LeaderboardPanel.Selected += OnLeaderboardTileSelected;
            m_PlayerTile.SetSelectedHandler(OnPlayerTileSelected);

            // Leagues is the default until SetType or a header button changes it.
            Type = LeaderboardType.Leagues;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only records the mode; nothing is reloaded until the next Show.
        /// </summary>
        public void SetType(LeaderboardType type)
        {
            Type = type;
        }

        /// <summary>
        /// Info text and reward are cleared first, so results from the previous mode never show
        /// while the new data loads.
        /// </summary>
        public override void Show(TransitionDirection direction, Action callback)
        {
            m_TxtInfo.text = string.Empty;
            m_Reward.SetActive(false);

            // Both the panel transition and PopulateLeaderboard call task.Increment, so the
            // effects and the caller's callback wait for both.
            var task = new Task(2, () =>
                {
                    OnPanelShown();
                    callback.AttemptInvoke();
                });

            base.Show(direction, task.Increment);
            PopulateLeaderboard(task.Increment);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// A league change takes priority over a rank change. In that case both deltas are cleared
        /// only when the dialog closes, and no rank effect plays.
        /// </summary>
        void OnPanelShown()
        {
            var state = GameState.User.Leaderboard;
            if (state.LeagueDelta != 0)
            {
                var dialog = Dialogger.Instance.RankingLeague();
                dialog.Initialise(state.LeagueDelta > 0);
                dialog.Closed += () =>
                {
                    if (state.LeagueDelta > 0)
                    {
                        m_FxLeagues.Play(() => m_FxLeagues.SetActive(false));
                    }

                    state.LeagueDelta = 0;
                    state.RankDelta = 0;
                };
            }
            else if (state.RankDelta != 0)
            {
                // The player may not appear in the returned list, so the matching list tile can be
                // missing; the separate player tile plays its effect either way.
                var tile = m_LeaderboardPanel.Tiles.Find(t => t.Id == m_PlayerTile.Id);
                if (tile != null)
                {
                    tile.PlayFxRank();
                }

                m_PlayerTile.PlayFxRank();
                // Clearing the delta stops the effect from playing again on the next Show.
                state.RankDelta = 0;
            }
        }

        /// <summary>
        /// Calls its callback once the title art is ready: after the league icon loads in Leagues
        /// mode, or straight away in the other modes.
        /// </summary>
        void PopulateTitles(Action callback)
        {
            m_ImgBoardTitle.sprite = m_BoardTitles.GetImage(Type);
            m_TxtScoreSummary.SetActive(Type == LeaderboardType.Tournament);
            m_TxtScoreTitle.SetActive(Type != LeaderboardType.Tournament);
            m_TxtBoardTitle.SetActive(Type != LeaderboardType.Tournament);
            // The timer is shown only in Tournament mode and only when at least one tournament is
            // loaded.
            if (m_Tournaments.Count > 0 && Type == LeaderboardType.Tournament)
            {
                m_TournamentTimer.SetActive(true);
                m_TournamentTimer.Initialise(m_Tournaments[0]);
            }
            else
            {
                m_TournamentTimer.SetActive(false);
            }

            if (Type == LeaderboardType.Leagues)
            {
                // Built from the saved league id, so only its id-based data is filled in here.
                var league = LeaderboardLeague.Current();
                m_ImgScoreTitle.LoadAndApplyIcon(
                    league.SpriteId, league.LoadImage, callback, "Title");
                m_TxtScoreTitle.text = league.Name;

                m_TxtBoardTitle.LocaliseText("rankings-leagues-title");
            }
            else
            {
                // Friends and Tournament use the same text keys; in Tournament mode those texts
                // are hidden anyway.
                m_ImgScoreTitle.sprite = m_ScoreTitles.GetImage(Type);
                m_TxtScoreTitle.LocaliseText("rankings-scores-title-friends");

                m_TxtBoardTitle.LocaliseText("rankings-scores-title-friends");
                callback.AttemptInvoke();
            }
        }

        /// <summary>
        /// Tiles are destroyed and the player tile hidden before the request, so old rows never
        /// stay beside new ones. The second increment comes either from the tile population on
        /// success or from the fail callback, so a failed request still completes the task.
        /// </summary>
        void PopulateLeaderboard(Action callback)
        {
            var task = new Task(2, callback);
            PopulateTitles(task.Increment);

            m_LeaderboardPanel.DestroyTiles();
            m_PlayerTile.SetActive(false);
            GetLeaderboardTypeHandler(Type).Invoke((player, users) =>
                {
                    m_LeaderboardPanel.Populate<LeaderboardUser>(users, TransitionDirection.Forward, task.Increment);
                    m_PlayerTile.Initialise(player, 0);
                    // Shows the no-friends message when the Friends board returns only the current
                    // user.
                    if (users.Count == 1
                        && users[0].Id == GameState.User.Id
                        && Type == LeaderboardType.Friends)
                    {
                        m_TxtInfo.LocaliseText("friend-no-friends");
                    }
                    else
                    {
                        m_TxtInfo.text = string.Empty;
                    }

                    if (Type == LeaderboardType.Tournament)
                    {
                        var tournament = m_Tournaments[0];
                        // The reward is chosen by the player's percentile rank; only its first
                        // currency prize is shown.
                        var reward = tournament.GetReward(player.PercentRank);

                        if (reward != null)
                        {
                            // Sprite indices are cleared before the reward item picks its currency
                            // sprite.
                            CurrencyListSprites.ClearIndices();

                            var currency = reward.Prizes.Find(p => p.Reward.IsCurrency());
                            if (currency != null)
                            {
                                m_Reward.SetActive(true);
                                m_Reward.Initialise(currency.Reward, player.PercentRank, false);
                            }
                        }
                    }
                }, task.Increment);
        }

        /// <summary>
        /// Does nothing when the mode is unchanged. Otherwise button input stays off until the
        /// board has fully repopulated, so no second tap can start an overlapping load.
        /// </summary>
        void RepopulateLeaderboard(LeaderboardType type)
        {
            if (Type != type)
            {
                Type = type;
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
                PopulateLeaderboard(() => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
            }
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// Tournament mode raises TournamentFight; Leagues and Friends raise LobbyFight.
        /// </summary>
        public void OnBtnFight(Interaction eventData)
        {
            Singleton<MMAFAnalytics>.Instance.Button("lobby:rankings");
            if (Type == LeaderboardType.Tournament)
            {
                TournamentFight.AttemptInvoke();
            }
            else
            {
                LobbyFight.AttemptInvoke();
            }
        }

        /// <summary>
        /// The score title opens the leagues panel only in Leagues mode.
        /// </summary>
        public void OnBtnScoreTitle(Interaction eventData)
        {
            if (Type == LeaderboardType.Leagues)
            {
                ShowLeaguesPanel.AttemptInvoke();
            }
        }

        public void OnBtnLeagues(Interaction eventData)
        {
            RepopulateLeaderboard(LeaderboardType.Leagues);
        }

        public void OnBtnFriends(Interaction eventData)
        {
            RepopulateLeaderboard(LeaderboardType.Friends);
        }

        /// <summary>
        /// Tapping your own tile does nothing. For anyone else the cases, in order, are: already a
        /// friend gives an info dialog; friend list full gives a limit dialog; otherwise a confirm
        /// dialog offers to send a request.
        /// </summary>
        void OnLeaderboardTileSelected(LeaderboardTile tile)
        {
            if (tile.Item.Id != GameState.User.Id)
            {
                if (!GameState.User.Friends.Contains(tile.Item.Id))
                {
                    if (!GameState.User.Friends.IsMax)
                    {
                        var dialog = Dialogger.Instance.Confirm();
                        dialog.SetTitle("rankings-add-friend");
                        dialog.SetText("rankings-add-friend", tile.Item.Username);
                        dialog.BtnPrimary += () =>
                            {
                                // The friend is stored as pending before the server call, and the
                                // failure callback removes that entry again.
                                GameState.User.Friends.Add(FriendList.Pending, tile.Item.Id, true);
                                var friendMessage = new FriendMessage(GameState.User.Id, GameState.User.Name, tile.Item.Id, FriendRequestState.Request);
                                Kimura.Instance.SendFriendRequest(friendMessage, () =>
                                    {
                                    }, () =>
                                    {
                                        GameState.User.Friends.Remove(FriendList.Pending, tile.Item.Id, true);
                                    });

                                // The confirm dialog closes and the "sent" info shows straight
                                // away, without waiting for the server reply.
                                dialog.Close();
                                var player = tile.Item.Username;
                                SpawnInfos("friend-sent", "friend-sent", "friend-continue", null, player);
                            };
                    }
                    else
                    {
                        SpawnInfos("friend-sent", "friend-limit-reached", "friend-continue");
                    }
                }
                else
                {
                    var player = tile.Item.Username;
                    SpawnInfos("rankings-add-exists", "rankings-add-exists", "friend-continue", null, player);
                }
            }
        }

        /// <summary>
        /// An empty optional argument uses the text without a format argument; anything else is
        /// passed into the body text. The callback is attached to the primary button only when one
        /// is given.
        /// </summary>
        void SpawnInfos(string title, string body, string button, Action callback = null, string optional = "")
        {
            var dialog = Dialogger.Instance.Info();

            if (optional == string.Empty)
            {
                dialog.SetTitle(title);
                dialog.SetText(body);
            }
            else
            {
                dialog.SetTitle(title);
                dialog.SetText(body, optional);
            }

            dialog.SetBtnPrimaryText(button);

            if (callback != null)
            {
                dialog.BtnPrimary += callback;
            }
        }

        /// <summary>
        /// Scrolls the list to the player's entry, with input off until the scroll ends.
        /// </summary>
        void OnPlayerTileSelected(ITile iTile)
        {
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
            m_LeaderboardPanel.ScrollTo(iTile.Id, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
        }

        /// <summary>
        /// Leagues and Friends map straight to server methods. Tournament wraps the call so it
        /// binds the first tournament's id. Any other value returns null.
        /// </summary>
        Action<GetLeaderboardHandler, Action> GetLeaderboardTypeHandler(LeaderboardType type)
        {
            switch (type)
            {
                case LeaderboardType.Leagues:
                    return Kimura.Instance.GetLeaderboardUsers;

                case LeaderboardType.Friends:
                    return Kimura.Instance.GetLeaderboardFriends;

                case LeaderboardType.Tournament:
                    return (callback, fail) =>
                        Kimura.Instance.GetTournamentUsers(m_Tournaments[0].Id, callback, fail);
            }

            return null;
        }
        #endregion
    }
}

/* System */       using System;
/* UnityEngine */  using UnityEngine;
/* LanbeTia.Unity.Json */    using LanbeTia.Unity.Json;
/* System.Collections.Generic */   using System.Collections.Generic;

/// <summary>
/// Leaderboard screen: a tab bar switches between the fighter panel and the team panel. Each tab
/// first shows its panel in a loading state, then requests data from Kimura, builds a ranked list
/// and shows it. The shared preview fighter is dressed through RefreshFighter.
/// </summary>
public class LeaderboardHud : HudController {

    #region Constants

    private const string TopFightersTab = "top";
    private const string MyTeamTab      = "team";
    private const string TeamsTab       = "teams";
    private const string EliteTab       = "elite";

    #endregion

    #region Properties
    /// <summary>
    /// Names of the preview fighters this screen asks the base controller for.
    /// </summary>
    protected override List<string> FighterNames     { get { return new List<string> { "Man" }; } }
    #endregion

    #region Fields
    private LeaderboardFighterPanel m_FighterPanel;
    private LeaderboardTeamPanel    m_TeamPanel;
    private TabPanel                m_TabPanel;
    /// <summary>
    /// Set by LeaveScreen; late server responses check it and do not show panels once the screen is
    /// closing.
    /// </summary>
    private bool                    m_Closing;
    #endregion

    protected override void Awake() {
        base.Awake();

        m_FighterPanel              = GetComponentInChildren<LeaderboardFighterPanel>();
        m_FighterPanel.EquipFighter += RefreshFighter;
        m_FighterPanel.FightFighter += OnFight;

        m_TeamPanel                 = GetComponentInChildren<LeaderboardTeamPanel>();
        m_TeamPanel.EquipFighter    += RefreshFighter;

        m_TabPanel                  = GetComponentInChildren<TabPanel>();
        m_TabPanel.Selected         += OnTabSelected;

        m_Closing                   = false;
    }

    protected override void Start() {
        base.Start();
        // Background characters stay hidden while this screen is open; LeaveScreen turns them back
        // on.
        MonoSingleton<SceneManager>.Instance.Environment.ToggleAllPlebs(false);
    
        // The rankings tutorial runs after the screen's begin sequence completes.
        BeginScreen(true, () => PrefabSingleton<Dialogger>.Instance.TutorialStandalone(TutorialArea.Rankings));
    }

    protected override void BeginScreen(bool enableInput = true, Action callback = null) {
        base.BeginScreen(enableInput, callback);

        TransitionDirection direction   = TransitionDirection.Forward;
        // The first tab is the top fighters tab, so selecting tabs[0] matches the OnTabTopFighters
        // call below.
        List<GameData> tabs             = GetTabs();

        m_TabPanel  .Populate       (tabs, direction);
        m_TabPanel  .SetSelected    (tabs[0].Id);

        OnTabTopFighters(direction);
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback) {
        // A backward transition counts just the four transition calls below, so the callback fires
        // on the fourth.
        Task tasker = new Task(direction == TransitionDirection.Forward ? 7 : 4, callback);
        base.Transition(type, direction, tasker.Increment);
        m_FighterPanel.Transition(type, direction, tasker.Increment);
        m_TeamPanel.Transition(type, direction, tasker.Increment);
        m_TabPanel.Transition(type, direction, tasker.Increment);
        
        // On forward transitions three extra increments are added, which the larger forward count
        // allows for, so the callback still waits for all four steps.
        if (direction == TransitionDirection.Forward) {
            tasker.Increment();
            tasker.Increment();
            tasker.Increment();
        }
    }
    #region Private Methods

    protected override void LeaveScreen() {
        m_Closing = true;
        MonoSingleton<SceneManager>.Instance.Environment.ToggleAllPlebs(true);
        this.ToScreen<GymHud>(true, TransitionDirection.Backward);
    }

    /// <summary>
    /// Both panels' EquipFighter events land here, so the one preview fighter wears whatever the
    /// active panel has selected.
    /// </summary>
    private void RefreshFighter(CustomiseState state, Action callback) { m_FighterController.SetEquipment(state, callback); }

    private void SwitchPanels(HudPanel current, HudPanel old) { 
        old     .Toggle(false);
        current .Toggle(true);
    }

    #region Interface
    #region Event Handlers
    /// <summary>
    /// Scrolls whichever panel is active to the player's own entry and re-enables button input when
    /// the scroll ends.
    /// </summary>
    public void OnBtnMe(Interaction eventData) {
        if (m_FighterPanel.isActiveAndEnabled)
            m_FighterPanel .ScrollToMe(() => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
        else if (m_TeamPanel.isActiveAndEnabled) {
            m_TeamPanel.ScrollToMe(() => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
        }
    }
    #endregion

    #region Subscriptions

        #region Top Fighters
        /// <summary>
        /// Shows the fighter panel in a loading state, and once that is on screen requests the top
        /// fighters. On failure the spinner is hidden, Kimura.Message is shown and input is
        /// re-enabled.
        /// </summary>
        private void OnTabTopFighters(TransitionDirection direction) {
            SwitchPanels(m_FighterPanel, m_TeamPanel);
            m_FighterPanel.SetAsLoading(
                () => Kimura.Instance.GetTopFighters(
                    HandleFightersRetrieved,
                    () => {
                        m_FighterPanel.ToggleSpinner(false);
                        m_FighterPanel.ToggleMessage(Kimura.Message);
                        MonoSingleton<ButtonManager>.Instance.ToggleInput(true);                        
                    }
                )
            );
        }

        private void HandleFightersRetrieved(JsonObject json) {
            // Compares against null through Unity's overloaded equality, so a response that
            // arrives after this object is destroyed does nothing.
            if (this != null) {
                if (json != null) {
                    List<RankedFighter> fighters = new List<RankedFighter>();

                    for (int i = 0; i < json.Count; i++) {
                        int points = 0;
                        // A missing pvpPoints key counts as 0 points; entries lacking userId or
                        // fighterId are dropped.
                        if (json[i].Contains("pvpPoints")) {
                            points = json[i]["pvpPoints"].Int;
                        }
                        if (json[i].Contains("userId") && json[i].Contains("fighterId")) {
                            string userId   = json[i]["userId"].String;
                            string fighter  = json[i]["fighterId"].String;
                            RankedFighter fighterObj = new RankedFighter(userId, fighter, points);
                            fighters.Add(fighterObj);                            
                        }
                    }

                    // Sorts by points, highest first; points 120, 300, 50 become 300, 120, 50.
                    fighters.Sort((x, y) => y.Points.CompareTo(x.Points));

                    FightersRetrieved(fighters, TransitionDirection.Forward);
                } else {
                    m_FighterPanel.ToggleSpinner(false);
                    m_FighterPanel.ToggleMessage(Kimura.Message);
                    MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
                }
            }
        }
        
        /// <summary>
        /// One Task counts fighters.Count completions. Each profile request increments it exactly
        /// once, whether it succeeds, lacks data, fails to deserialise or errors, so the list is
        /// shown only after every request has answered.
        /// </summary>
        private void FightersRetrieved(List<RankedFighter> fighters, TransitionDirection direction) {
            if (fighters.Count > 0) {
                Task task = new Task(fighters.Count, () => {
                    // Fighters whose profile could not be loaded are removed; i-- keeps the next
                    // element from being skipped after a removal. With 5 fighters and 2 failures,
                    // 3 are shown.
                    for (int i = 0; i < fighters.Count; i++) {
                        if (fighters[i].Profile == null) {
                            fighters.RemoveAt(i);
                            i--;
                        }
                    }

                    if (this != null && !m_Closing) {                        
                        m_FighterPanel.Initialise(fighters);
                        m_FighterPanel.Show(direction, () => {
                            m_FighterPanel.SnapToMe();
                            MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
                        });
                    }
                });

                for (int i = 0; i < fighters.Count; i++) {
                    // The for loop's i is one variable shared by all iterations, so each callback
                    // captures its own copy.
                    int index = i;
                    Kimura.Instance.GetLeaderboardFighter(fighters[index].UserId, fighters[index].FighterId, (data) => {
                        // Username and online state are read without key checks, unlike the
                        // fighters entry below.
                        fighters[index].Username = data["user"]["username"].String;
                        fighters[index].IsOnline = data["user"]["online"].Boolean;
                        FighterProfile profile   = new FighterProfile();
                        // The profile is taken from the first element of "fighters", under the key
                        // equal to this fighter's Id (its FighterId).
                        if (data.Contains("fighters") && data["fighters"].Count > 0 && data["fighters"][0].Contains(fighters[index].Id)) {
                            try {
								profile.Deserialise(data["fighters"][0][fighters[index].Id]);
                                fighters[index].Profile = profile;
                            }
                            catch (Exception e) {
                                Exception ex = new Exception("Fighter not found : "+fighters[index].Id, e);
                                Debug.LogException(ex);
                                fighters[index].Profile = null;
                            }
                            task.Increment();
                        } else {
                            fighters[index].Profile = null;
                            task.Increment();
                        }
                    }, () => {
                        fighters[index].Profile = null;
                        task.Increment();
                    });
                }
            } else {
                // An empty result shows a fixed message instead of an empty list.
                m_FighterPanel.ToggleSpinner(false);
                m_FighterPanel.ToggleMessage("No fighters currently on this leaderboard.");
                MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
            }
        }
        
        #endregion

        #region My Team

        /// <summary>
        /// Uses the same loading flow and response handler as the top fighters tab; only the server
        /// request differs.
        /// </summary>
        private void OnTabMyTeam(TransitionDirection direction)     {
            SwitchPanels(m_FighterPanel, m_TeamPanel);
            m_FighterPanel.SetAsLoading(
                () => Kimura.Instance.GetTeamsFighters(
                    HandleFightersRetrieved,
                    () => {
                        m_FighterPanel.ToggleSpinner(false);
                        m_FighterPanel.ToggleMessage(Kimura.Message);
                        MonoSingleton<ButtonManager>.Instance.ToggleInput(true);                        
                    }
                )
            );
        }

        #endregion

        #region Teams

        /// <summary>
        /// Shows the team panel in a loading state, then requests the team board; failure hides the
        /// spinner and shows Kimura.Message.
        /// </summary>
        private void OnTabTeams(TransitionDirection direction) {
            SwitchPanels(m_TeamPanel, m_FighterPanel);
            m_TeamPanel.SetAsLoading(
                () => Kimura.Instance.GetTeamBoard(
                    HandleTeamData,
                    () => {
                        m_TeamPanel.ToggleSpinner(false);
                        m_TeamPanel.ToggleMessage(Kimura.Message);
                        MonoSingleton<ButtonManager>.Instance.ToggleInput(true);                        
                    }
                )
            );}

        /// <summary>
        /// Every team in the local data gets an entry, including teams missing from the response;
        /// response entries with no matching local team are ignored.
        /// </summary>
        private void HandleTeamData(JsonObject json) {
            if (json != null) {
                List<Team> allTeams             = Singleton<Data>.Instance.Teams.AllTeams;
                List<RankedTeam> existingTeams  = new List<RankedTeam>();
                for (int i = 0; i < allTeams.Count; i++) {
                    RankedTeam t = new RankedTeam(allTeams[i]);
                    existingTeams.Add(t);
                }

                for (int i = 0; i < json.Count; i++) {
                    string teamId   = json[i]["teamId"].String;
                    int points      = json[i]["points"].Int;
                    RankedTeam team = existingTeams.FindById(teamId);

                    if (team != null) {
                        team.Points = points;
                    }
                }

                // Sorts by points, highest first, and ranks from 1; points 40 and 90 give the 90
                // team rank 1 and the 40 team rank 2.
                existingTeams.Sort((x, y) => y.Points.CompareTo(x.Points));
                for (int i = 0; i < existingTeams.Count; i++) {
                    existingTeams[i].Rank = i + 1;
                }
                if (!m_Closing) {
                    m_TeamPanel.Initialise(existingTeams);
                    m_TeamPanel.Show(TransitionDirection.Forward, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
                    // Snaps right after Show is called, without waiting for its callback.
                    m_TeamPanel.SnapToMe();
                }
            } else {
                m_TeamPanel.ToggleSpinner(false);
                m_TeamPanel.ToggleMessage(Kimura.Message);
                MonoSingleton<ButtonManager>.Instance.ToggleInput(true);                        
            }
        }

        #endregion

        #region Elite

        private void OnTabElite(TransitionDirection direction)      {

        }

        #endregion

        #region Tabs

        /// <summary>
        /// Only a change of tab does anything; the handler for the new tab runs with no transition
        /// direction before the tab bar's selection is updated.
        /// </summary>
        private void OnTabSelected(TabTile tile) {
            if (m_TabPanel.SelectedId != tile.Id) {
                Action<TransitionDirection> handler = GetTabHandler(tile.Id);
                handler.AttemptInvoke(TransitionDirection.None);
                m_TabPanel.SetSelected(tile.Id);
            }
        }

        /// <summary>
        /// Maps tab ids to their handlers; unknown ids give null.
        /// </summary>
        private Action<TransitionDirection> GetTabHandler(string id) {
            switch (id) {
                case TopFightersTab     : return OnTabTopFighters;
                case MyTeamTab          : return OnTabMyTeam;
                case TeamsTab           : return OnTabTeams;
                case EliteTab           : return OnTabElite;
                default                 : return null;
            }
        }

        #endregion

        #region Fight

        /// <summary>
        /// Sets the chosen fighter's profile as the opponent and starts an offline PvE game. It
        /// then waits for both the screen exit and the camera path to the arena before loading a
        /// random arena.
        /// </summary>
        private void OnFight(RankedFighter fighter) {
            Singleton<CombatInfo>.Instance.Opponent = fighter.Profile;
            Singleton<CombatInfo>.Instance.StartOfflinePvEGame();

            Task task           = new Task(2, () => {
                // Every ArenaType value except None can be picked.
                List<ArenaType> arenaTypes = Utilities.GetValues<ArenaType>();
                arenaTypes.Remove(ArenaType.None);
                ArenaType selectedArena = arenaTypes.GetRandom();

                PrefabSingleton<AmbianceManager>.Instance.SetArenaSize(selectedArena);

                // After the arena scene loads, the game moves on to the combat overview screen.
                ToEnvironment(Environments.Arena.Scene(selectedArena), TransitionDirection.None, () => {
                    this.ToScreen<CombatOverviewHud>(true, TransitionDirection.Forward);
                }, true);
            });

            Transition      (TransitionType.Exit, TransitionDirection.Forward,      task.Increment);
            MonoSingleton<CameraMan>.Instance.PlayPath(MonoSingleton<SceneManager>.Instance.GetPathTo("Arena"),0, 1, task.Increment);
        }

        #endregion

    #endregion

    #region Utility Methods
    /// <summary>
    /// Builds three tabs; the elite id has a handler but no tab.
    /// </summary>
    private static List<GameData> GetTabs() {
        return new List<GameData> {
            TabFactory.Leaderboard(TopFightersTab),
            TabFactory.Leaderboard(MyTeamTab),
            TabFactory.Leaderboard(TeamsTab)
        };
    }
    #endregion

    #endregion

    #endregion
}

/*
 * Drives the training session-select screen: it makes sure a discipline is chosen, fills a rank
 * (belt) panel and a node panel of sessions and rewards, and loads the exp bar from the fighter's
 * discipline state. Picking a belt changes the shared TrainingInfo rank and refills both panels.
 * Picking a node opens a reward, locked or session overview dialog. Confirming an affordable
 * session spends its cost, marks the user as in training, and moves to the minigame or sparring
 * screen behind a loading dialog. Each Task is created with the number of Increment callbacks it
 * hands out, one for each step that runs in parallel.
 */
using UnityEngine;

public class SessionSelectHud : HudController
{
    private TrainingNodePanel m_NodesPanel;

    private TrainingRankPanel m_RankPanel;

    private TrainingRankBar m_ExpBar;

    /// <summary>
    /// Set once a session is confirmed, and it stops server-message handling from then on; nothing
    /// in this class sets it back to false.
    /// </summary>
    private bool m_Loading;

    /// <summary>
    /// Both argument arrays read TrainingInfo each time they are read, so they follow the current
    /// discipline and rank rather than the values at Awake.
    /// </summary>
    protected override object[] SubtitleArgs
    {
        get
        {
            return new object[] { Singleton<TrainingInfo>.Instance.Discipline.Name };
        }
    }

    protected override object[] TitleArgs
    {
        get
        {
            return new object[] { Singleton<TrainingInfo>.Instance.Rank.Name };
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Default to muay thai
        if (Singleton<TrainingInfo>.Instance.Discipline == null)
        {
            var discipline = Singleton<Data>.Instance.Training.GetDiscipline(Discipline.MuayThai);

            // The default discipline is unlocked for the fighter before it is set as current, so
            // the fallback choice is also recorded in the fighter's training state.
            GameState.Fighter.Training.UnlockDiscipline(discipline.Type);

            Singleton<TrainingInfo>.Instance.SetDiscipline(discipline);
        }

        // Handlers are attached in Awake, before Start calls BeginScreen and fills the panels, so
        // selections are reported from the first refresh.
        m_NodesPanel = GetComponentInChildren<TrainingNodePanel>();
        m_NodesPanel.Selected += OnNodeSelected;

        m_RankPanel = GetComponentInChildren<TrainingRankPanel>();
        m_RankPanel.Selected += OnBeltSelected;

        m_ExpBar = GetComponentInChildren<TrainingRankBar>();
    }

    protected override void Start()
    {
        base.Start();
        MonoSingleton<SceneManager>.Instance.Environment.ToggleAllPlebs(true);
        BeginScreen();
    }

    protected override void BeginScreen(bool enableInput = true, System.Action callback = null)
    {
        // Two parts must finish, the base entrance and the panel refresh, before the tutorial and
        // onboarding dialogs run. base.BeginScreen gets false, so input stays off until this
        // callback turns it on.
        var task = new Task(2, () =>
        {
            PrefabSingleton<Dialogger>.Instance.TutorialStandalone(TutorialArea.SessionSelect);

            PrefabSingleton<Dialogger>.Instance.OnboardingEvent(TutorialArea.SessionSelect);

            if (enableInput)
            {
                MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
            }

            AttemptInvoke(callback);
        });

        base.BeginScreen(false, task.Increment);

        RefreshExpBar();

        RefreshScreen(GetEntranceDirection(), task.Increment);
    }

    protected override void LeaveScreen()
    {
        // Backing out of this screen returns to discipline selection.
        this.ToScreen<DisciplineSelectHud>();
    }

    public override void Transition(TransitionType type, TransitionDirection direction, System.Action callback)
    {
        // Three Increments: the HUD frame, the node panel and the rank panel transition in
        // parallel, and the callback waits for all of them.
        var task = new Task(3, callback);

        base.Transition(type, direction, task.Increment);

        m_NodesPanel.Transition(type, direction, task.Increment);
        m_RankPanel.Transition(type, direction, task.Increment);
    }

    private void TransitionOut(TransitionDirection direction, System.Action callback)
    {
        // Unlike Transition, only the two panels exit here while the HUD frame stays; this is used
        // when switching belts on the same screen.
        var task = new Task(2, callback);

        m_NodesPanel.Transition(TransitionType.Exit, direction, task.Increment);
        m_RankPanel.Transition(TransitionType.Exit, direction, task.Increment);
    }

    private void RefreshScreen(TransitionDirection direction, System.Action callback)
    {
        // Both Populate calls report to the task. SetSelected and SnapTo run straight after
        // population starts, not after it finishes.
        var task = new Task(2, callback);

        var rank = Singleton<TrainingInfo>.Instance.Rank;
        var discipline = Singleton<TrainingInfo>.Instance.Discipline;

        m_RankPanel.Populate(discipline.Ranks, direction, task.Increment);
        m_RankPanel.SetSelected(rank.Id);

        m_NodesPanel.Populate(rank.Nodes, direction, task.Increment);

        // The last node tile hides its connector arrow because no node follows it.
        m_NodesPanel.Tiles.Last().ToggleArrow(false);

        // Snaps to the last unlocked node in rank order, or to the first tile when every node is
        // locked; for example, nodes [unlocked, unlocked, locked] snap to the second one.
        var nodeId = m_NodesPanel.Tiles[0].Item.Id;
        foreach (var node in rank.Nodes)
        {
            if (!node.IsLocked())
            {
                nodeId = node.Id;
            }
        }

        m_NodesPanel.SnapTo(nodeId);
    }

    private void RefreshTiles()
    {
        // Tiles are refreshed in place rather than repopulated, so lock and claim states update
        // after a reward claim without running a transition.
        m_NodesPanel.Tiles.ForEach(t => t.Refresh());
        m_RankPanel.Tiles.ForEach(t => t.Refresh());

        m_NodesPanel.Tiles.Last().ToggleArrow(false);

        m_RankPanel.SetSelected(Singleton<TrainingInfo>.Instance.Rank.Id);
    }

    private void RefreshExpBar()
    {
        // The bar keeps its own copy of this state (see TrainingRankBar.Initialise), so calling
        // Initialise again is how it picks up exp from a claimed reward.
        m_ExpBar.Initialise(GameState.Fighter.Training.GetDisciplineState(Singleton<TrainingInfo>.Instance.Discipline.Type));
    }

    private void OnBeltSelected(TrainingRankTile tile)
    {
        // Selecting the belt already shown does nothing. Otherwise TrainingInfo's belt changes
        // first, so the later RefreshScreen fills the panels from the new rank.
        if (m_RankPanel.SelectedId != tile.Id)
        {
            Singleton<TrainingInfo>.Instance.SetBelt(tile.Item);

            var direction = TransitionDirection.Forward;

            // Input stays off until the exit transition and the following refresh have both
            // completed.
            MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

            TransitionOut(direction, () => RefreshScreen(direction, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true)));
        }
    }

    private void OnNodeSelected(TrainingNodeTile tile)
    {
        // A node is handled as either a session or a reward; any other type is ignored.
        var session = tile.Item as TrainingSession;
        if (session != null)
        {
            OnSessionSelected(session);
        }
        else
        {
            var reward = tile.Item as TrainingReward;
            if (reward != null)
            {
                OnRewardSelected(reward);
            }
        }
    }

    private void OnRewardSelected(TrainingReward reward)
    {
        if (reward.IsLocked())
        {
            OnNodeLocked(reward);
        }
        else if (!reward.IsComplete() || Input.GetKey(KeyCode.LeftAlt))
        {
            var dialog = PrefabSingleton<Dialogger>.Instance.Reward();
            dialog.Initialise(reward.Reward);

            dialog.BtnPrimary += () =>
            {
                // After the claim is recorded, the currency fields, exp bar and tile states are
                // refreshed before the dialog closes, so the screen already shows the claim.
                GameState.Fighter.Training.CompleteNode(reward.Id);

                m_TopBar.UpdateFields();
                RefreshExpBar();
                RefreshTiles();

                dialog.Close();
            };
        }
    }

    private void OnSessionSelected(TrainingSession session)
    {
        if (session.IsLocked())
        {
            OnSessionLocked(session);
        }
        else
        {
            // The session is stored in TrainingInfo when the overview opens, before confirmation;
            // the IsMinigame and IsSparring checks and the analytics call read it from there.
            Singleton<TrainingInfo>.Instance.SetSession(session);

            var dialog = PrefabSingleton<Dialogger>.Instance.SessionOverview();
            dialog.Initialise(session);
            dialog.BtnPrimary += () => OnSessionConfirmed(session, dialog);
        }
    }

    private static void OnSessionLocked(TrainingSession session)
    {
        // Gatekeeper sessions are cast to SparringSession and say why they are locked: a level
        // requirement is checked first, then an exp requirement. Any other case gets the generic
        // locked text.
        if (session.IsGatekeeper)
        {
            int level;
            var gatekeeper = session as SparringSession;
            if (gatekeeper.IsLockedByLevel(out level))
            {
                var dialog = PrefabSingleton<Dialogger>.Instance.Locked();
                dialog.SetText("locked-gatekeeper-level", level, session.Name);
            }
            else if (gatekeeper.IsLockedByExp())
            {
                var dialog = PrefabSingleton<Dialogger>.Instance.Locked();
                dialog.SetText("locked-gatekeeper-exp");
            }
            else
            {
                OnNodeLocked(session);
            }
        }
        else
        {
            OnNodeLocked(session);
        }
    }

    private static void OnNodeLocked(TrainingNode node)
    {
        var dialog = PrefabSingleton<Dialogger>.Instance.Locked();
        dialog.SetText("locked-trainingnode");
    }

    private void OnSessionConfirmed(TrainingSession session, SessionOverviewDialog dialog)
    {
        if (session.CanAfford())
        {
            // The flag is set before anything else, so server messages that arrive during loading
            // are not handled.
            m_Loading = true;

            dialog.Close();

            session.UseResources();
            m_TopBar.UpdateFields();

            GameState.Fighter.State.StartEnergy();
            GameState.User.SetStatus(PlayerStatus.InTraining, true);

            MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

            // Both loading routes exit the screen in the backward direction.
            const TransitionDirection direction = TransitionDirection.Backward;
            if (Singleton<TrainingInfo>.Instance.IsMinigame)
            {
                OnGoToMinigame(direction);
            }
            else if (Singleton<TrainingInfo>.Instance.IsSparring)
            {
                OnGoToSparring(direction);
            }
            else
            {
                // A session that is neither a minigame nor sparring only stops the music here;
                // this method starts no screen change for it.
                PrefabSingleton<MusicMan>.Instance.StopAllMusic();
            }

            Singleton<MMAFAnalytics>.Instance.TrainingStart(Singleton<TrainingInfo>.Instance.Session);
        }
        else
        {
            // When the session can't be afforded, a user who has had free energy, or who has more
            // than 3 energy, gets the generic not-enough-funds dialog, which can open a currency
            // dialog. Otherwise the energy purchase dialog opens directly; for example, a user
            // with no free energy yet and 2 energy goes straight to energy.
            if (GameState.User.FirstTime.HadFreeEnergy || GameState.Fighter.Energy.Current > 3)
            {
                PrefabSingleton<Dialogger>.Instance.NotEnoughFunds(session, t => m_TopBar.ShowCurrencyDialog(t));
            }
            else
            {
                m_TopBar.ShowCurrencyDialog(CurrencyType.Energy);
            }
        }
    }

    private void OnGoToMinigame(TransitionDirection direction)
    {
        MonoSingleton<SceneManager>.Instance.Environment.TogglePleb("Training", false);

        // Loading starts only after the top bar is hidden and the exit transition has finished.
        // The local flag is set by LoadMinigame's callback and polled by OnLoadSession.
        var task = new Task(2, () =>
        {
            var loaded = false;

            OnLoadSession(
                () => Singleton<TrainingInfo>.Instance.LoadMinigame(this, () => loaded = true),
                () => loaded,
                () => this.ToScreen<MinigameHud>(direction: direction));
        });

        HideTopBar(task.Increment);
        Transition(TransitionType.Exit, direction, task.Increment);
    }

    private void OnGoToSparring(TransitionDirection direction)
    {
        // Sparring waits for three parts; the third is the camera's loading path.
        var task = new Task(3, () =>
        {
            OnLoadSession(
                () =>
                {
                    // CombatInfo is cleared before a sparring game starts. Readiness is then
                    // polled through Director.IsLoaded.
                    Singleton<CombatInfo>.Instance.Clear();
                    Singleton<CombatInfo>.Instance.StartSparringGame();

                    Singleton<CombatInfo>.Instance.Director.EnvironmentInitialise();
                },
                () => Singleton<CombatInfo>.Instance.Director.IsLoaded,
                () => this.ToScreen<CombatHud>(direction: direction));
        });

        PrefabSingleton<Toaster>.Instance.BurnToast();
        HideTopBar(task.Increment);
        Transition(TransitionType.Exit, direction, task.Increment);
        MonoSingleton<CameraMan>.Instance.PlayPath("TrainingLoading", 0f, 1f, task.Increment);
    }

    /// <summary>
    /// Once the loading dialog has opened, dialogOpened starts the load. After at least 3 seconds,
    /// and once waitUntil returns true, the dialog is closed and complete runs from its Closed
    /// event, so the next screen appears only after the dialog is gone.
    /// </summary>
    private void OnLoadSession(System.Action dialogOpened, System.Func<bool> waitUntil, System.Action complete)
    {
        PrefabSingleton<Dialogger>.Instance.TrainingLoading(() =>
        {
            AttemptInvoke(dialogOpened);

            this.WaitFor(3f, () => this.WaitUntil(waitUntil, () =>
            {
                // ActiveDialog is expected to still be the loading dialog at this point.
                var loading = PrefabSingleton<Dialogger>.Instance.ActiveDialog;
                loading.Closed += complete;
                loading.Close();
            }));
        });
    }

    protected override void HandleServerMessage()
    {
        // While a session is loading, server messages are not passed to the base handler.
        if (!m_Loading)
        {
            base.HandleServerMessage();
        }
    }
}

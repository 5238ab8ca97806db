/*
 * Runs the main hub screen that hub HUD subclasses share. Awake hooks the message-update events
 * and the sale tile. BeginHud requests the server day, refreshes quest state, and updates the
 * tutorial-gated buttons, the badges and the sale pack. A Task with a count of 2 is incremented by
 * the day reply and by DoFirstTimeChecks before SpawnSponsor runs. The first-time checks offer
 * prompts in a fixed priority: the Memphis challenge, the review check, a bot challenge, then
 * onboarding dialogs. ToScreen removes the message handlers added in Awake when the hub is left.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public abstract class HubHud : HudController
    {
        [SerializeField]
        protected NotificationButton m_BtnMessages;

        [SerializeField]
        protected NotificationButton m_BtnQuests;

        private SalePackTile m_SalePack;

        /// <summary>
        /// Its count of 2 matches two Increment calls: one from OnGottenDay and one from
        /// DoFirstTimeChecks when the tutorial is complete.
        /// </summary>
        private Task m_LoadedAndGottenDayTask;


        protected override void Awake()
        {
            base.Awake();

            // Fighter and user mailboxes feed one badge, so an update from either recounts the
            // total.
            GameState.Fighter.Messages.MessagesUpdated += UpdateMessageHighlight;
            GameState.User.Messages.MessagesUpdated += UpdateMessageHighlight;

            // The tile's selection goes to OnSalePackSelected, and the top bar's ClosingCurrency
            // event re-evaluates which pack the tile shows.
            m_SalePack = GetComponentInChildren<SalePackTile>();
            m_SalePack.SetSelectedHandler(OnSalePackSelected);
            m_TopBar.ClosingCurrency += UpdateSalePack;

            m_LoadedAndGottenDayTask = new Task(2, () => SpawnSponsor());
        }

        protected override void Update()
        {
            base.Update();

            if (Input.GetKeyDown(KeyCode.Space))
            {
                SpawnMemphis();
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                SpawnBot();
            }
        }

        public override void BeginHud()
        {
            base.BeginHud();

            // A successful reply stores the day and increments the sponsor task; a failure only
            // logs a warning and leaves the task unincremented.
            Kimura.Instance.GetDay(OnGottenDay, 
                                   () => Debug.LogWarning("Could not Get the Day from the Server!\n"));
            QuestTracker.UpdateGameState();

            ToggleTutorialButtons();
            UpdateMessageHighlight();
            UpdateQuestHighlight();
            UpdateSalePack();
        }

        protected void UnloadAndBeginScreen(Action callback)
        {
            HideScreenForLoading();

            // Unloading assets straight away causes the music to hang, just shortly before the next screen
            this.WaitFor(0.1F, () =>
            {
                Assets.UnloadAll(this, () => BeginScreen(true, callback));
            });
        }

        protected virtual void HideScreenForLoading()
        {
            m_FriendPanel.SetActive(false);
        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            // Count of 2: one Increment comes from the friend panel's Show, or is made immediately
            // when the tutorial is unfinished, and one comes from the base BeginScreen.
            Task beginTask = new Task(2, callback);

            if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                m_FriendPanel.SetActive(true);
                m_FriendPanel.Show(GetEntranceDirection(), beginTask.Increment);
            }
            else
            {
                // With the panel hidden, this increment keeps the count able to reach 2.
                beginTask.Increment();
            }

            base.BeginScreen(enableInput, beginTask.Increment);
        }

        public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
        {
            // The callback is tied to two increments: the base HUD transition and the friend panel
            // transition.
            Task transitionTask = new Task(2, callback);

            base.Transition(type, direction, transitionTask.Increment);
            m_FriendPanel.Transition(type, direction, transitionTask.Increment);
        }

        protected override void ToScreen(string screen, string camera, TransitionDirection direction)
        {
            base.ToScreen(screen, camera, direction);

            // Removes the handlers added in Awake so later message updates no longer reach this
            // HUD; each side is skipped when its state is null.
            if (GameState.Fighter != null)
            {
                GameState.Fighter.Messages.MessagesUpdated -= UpdateMessageHighlight;
            }

            if (GameState.User != null)
            {
                GameState.User.Messages.MessagesUpdated -= UpdateMessageHighlight;
            }
        }

        /// <summary>
        /// Does nothing until the tutorial is complete. After that it always increments the sponsor
        /// task, and if no dialog is open it offers one path: the Memphis challenge for a logged-in
        /// user who hasn't seen it, otherwise the review check and its fallbacks.
        /// </summary>
        protected void DoFirstTimeChecks()
        {
            if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                m_LoadedAndGottenDayTask.Increment();

                if (!CanvasSingleton<Dialogger>.Instance.HasDialog)
                {
                    bool memphisIsShown = GameState.User.FirstTime.Has(FirstTime.MemphisShown);
                    bool userIsLoggedIn = GameState.User.Network.LoggedIn;

                    if (!memphisIsShown && userIsLoggedIn)
                    {
                        SpawnMemphis();
                    }
                    else
                    {
                        // When a review was shown, the sale pack is refreshed because its choice
                        // reads the review state; otherwise the bot challenge, a new-player
                        // dialog, or tutorial onboarding is tried in that order.
                        Device.CheckForReview(shown =>
                        {
                            if (shown)
                            {
                                UpdateSalePack();
                            }
                            else if (GameState.User.Leaderboard.ShowBot)
                            {
                                SpawnBot();
                            }
                            else
                            {
                                Dialog newPlayerDialog = PrefabSingleton<OnboardingManager>.Instance.TrySpawnAny();

                                // A null from OnboardingManager falls through to tutorial
                                // onboarding: QuickFight first, and TournamentFight only when
                                // QuickFight also yields null.
                                if (newPlayerDialog == null)
                                {
                                    Dialog skippedQuickFight = PrefabSingleton<TutorialManager>.Instance
                                                                                                         .Onboarding(TutorialArea.QuickFight);

                                    if (skippedQuickFight == null)
                                    {
                                        PrefabSingleton<TutorialManager>.Instance
                                                                        .Onboarding(TutorialArea.TournamentFight);
                                    }
                                }
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Chooses what the sale tile shows and hides it until the tutorial is complete. A user who
        /// hasn't bought anything, has been asked for a review and has had more than two sessions
        /// since then gets the hard-currency incentive. For example, SessionsSinceReview 3 picks
        /// the incentive, while 2 falls through. Everyone else gets the first entry of
        /// GetSalePacks(true), or a hidden tile when that list is empty.
        /// </summary>
        protected void UpdateSalePack()
        {
            if (!PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                m_SalePack.SetActive(false);
                return;
            }

            FirstTimeState firstTime = GameState.User.FirstTime;

            if (!firstTime.Has(FirstTime.IapBought) && 
                firstTime.Has(FirstTime.ReviewAsked) && 
                firstTime.SessionsSinceReview > 2)
            {
                // Give adwards currency incentive
                List<CurrencyProduct> incentives = Data.Instance.Stock.Currency.FindAll(c => c.IsIncentive);
                CurrencyProduct hard = incentives.Find(c => c.GetMainType() == CurrencyType.Hard);
                m_SalePack.Initialise(hard, 0);
            }
            else
            {
                // Regular sale pack
                List<CurrencyProduct> salePacks = Data.Instance.Stock.GetSalePacks(true);

                if (salePacks.Count > 0)
                {
                    m_SalePack.Initialise(salePacks[0], 0);
                }
                else
                {
                    m_SalePack.SetActive(false);
                }
            }
        }

        protected virtual void OnQuestClaimed()
        {
        }

        /// <summary>
        /// Opens the sponsors side menu only when no dialog is showing, today's reward is unclaimed
        /// and claiming is allowed today.
        /// </summary>
        protected void SpawnSponsor()
        {
            if (!CanvasSingleton<Dialogger>.Instance.HasDialog)
            {
                SponsorState sponsors = GameState.User.Sponsors;

                if (!sponsors.HasClaimedToday() && sponsors.CanClaimToday())
                {
                    OnSideMenu(SideMenuBtn.Sponsors);
                }
            }
        }

        protected void ToggleTutorialButtons()
        {
            bool onboardingComplete = PrefabSingleton<TutorialManager>.Instance.IsComplete();
            m_BtnMessages.SetActive(onboardingComplete);
            m_FriendPanel.SetActive(onboardingComplete);
        }

        private void UpdateMessageHighlight()
        {
            // The badge shows the sum of both unread counts, e.g. 2 fighter plus 3 user messages
            // gives 5.
            int unreadMessages = GameState.Fighter.Messages.UnreadCount();
            unreadMessages += GameState.User.Messages.UnreadCount();
            m_BtnMessages.SetNotificationCount(unreadMessages);
        }

        private void UpdateQuestHighlight()
        {
            int completedQuestCount = GameState.User.Quests.GetQuestProgressCount();
            m_BtnQuests.SetNotificationCount(completedQuestCount);
        }

        /// <summary>
        /// The challenge is marked as shown before the dialog opens, so DoFirstTimeChecks won't
        /// offer it again whichever button is pressed.
        /// </summary>
        private void SpawnMemphis()
        {
            GameState.User.FirstTime.Finish(FirstTime.MemphisShown);

            FighterInfo memphisInfo = Data.Instance.Fighter.GetInfo("fig933");

            DialogConfirm dialog = CanvasSingleton<Dialogger>.Instance.Confirm();
            dialog.SetTitle("server-challenge");
            dialog.SetText("server-challenge-request", "Memphis");
            dialog.SetBtnPrimaryText("server-challenge-accept");
            dialog.SetBtnSecondaryText("server-challenge-decline");
            // Accepting disables both buttons and builds an opponent from the fighter info and a
            // guest user. It then starts an offline easy bot game, adds the fighter to the NPC
            // friend list, and moves to the arena scene before opening CombatHud.
            dialog.BtnPrimary += () =>
            {
                Singleton<MMAFAnalytics>.Instance.Memphis();
                dialog.ToggleBtnPrimary(false);
                dialog.ToggleSecondaryButton(false);

                FighterProfile memphisVersus = new FighterProfile(memphisInfo);
                UserProfile guest = new UserProfile();
                guest.SetName("Memphis", false);
                memphisVersus.Initialise(guest);

                Singleton<CombatInfo>.Instance.Opponent = memphisVersus;
                Singleton<CombatInfo>.Instance.StartOfflineBotGame(AiType.EasyThoughtful);
                GameState.User.Friends.Add(FriendList.Npc, "fig933", true);

                dialog.Close();

                ToEnvironment(Singleton<CombatInfo>.Instance.ArenaScene,
                              TransitionDirection.Backward,
                              () => ToScreen<CombatHud>(true, TransitionDirection.Forward),
                              true);
            };
        }

        private void SpawnBot()
        {
            // The leaderboard bot is reset before the offer; accepting closes the dialog and goes
            // through the login check in JoinLobby.
            GameState.User.Leaderboard.ResetBot(true);
            
            DialogConfirm dialog = CanvasSingleton<Dialogger>.Instance.Confirm();
            dialog.SetTitle("server-lobbywait");
            dialog.SetText("server-lobbywait");

            dialog.SetBtnPrimaryText("server-challenge-accept");
            dialog.SetBtnSecondaryText("server-challenge-decline");

            dialog.BtnPrimary += () =>
            {
                dialog.Close();
                string leagueId = GameState.User.Leaderboard.LeagueId;
                JoinLobby(leagueId: leagueId);
            };
        }
        
        private void OnGottenDay(int serverDay, int secondsTillNextDay)
        {
            // Stores the server day, then provides one of the two increments the sponsor check
            // waits on.
            GameState.User.SetDay(serverDay, secondsTillNextDay);
            m_LoadedAndGottenDayTask.Increment();
        }

        /// <summary>
        /// The local LoggedIn flag is confirmed with IsLoggedIn before the lobby opens. A failed
        /// confirmation logs out and shows the login menu, and so does being logged out already.
        /// </summary>
        private void JoinLobby(Tournament tournament = null, string leagueId = null)
        {
            if (GameState.User.Network.LoggedIn)
            {
                GameState.User.Network.IsLoggedIn(success =>
                {
                    if (success)
                    {
                        LobbyVersusHud.SpawnLobby(() => ToScreen<LobbyVersusHud>(false, TransitionDirection.Forward), tournament);
                    }
                    else
                    {
                        GameState.User.Network.Logout();
                        OnSideMenu(SideMenuBtn.Login);
                    }
                });
            }
            else
            {
                OnSideMenu(SideMenuBtn.Login);
            }
        }

        public void OnBtnMessages(Interaction eventData)
        {
            MessageDialog messages = CanvasSingleton<Dialogger>.Instance.Message();
            messages.Refresh += UpdateMessageHighlight;
            messages.Refresh += UpdateTopBar;
            messages.Closed += PlayHudMusic;
            // PlayHudMusic is unhooked before closing, so leaving through a message doesn't
            // restart hub music.
            messages.ToScreen += (environment, screen) =>
            {
                messages.Closed -= PlayHudMusic;
                messages.Close();

                // Environments are compared by the running environment's type name. A different
                // one loads its scene before the screen opens; the same one switches the screen in
                // place.
                if (MonoSingleton<SceneController>.Instance.Environment.GetType().Name != environment)
                {
                    string sceneName = EnvironmentController.GetSceneName(environment);

                    ToEnvironment(sceneName, TransitionDirection.Forward, () => ToScreen(screen), true);
                }
                else
                {
                    ToScreen(screen);
                }
            };
        }

        public void OnBtnQuests(Interaction eventData)
        {
            QuestDialog quests = CanvasSingleton<Dialogger>.Instance.Quest();
            // A claim lets subclasses react and refreshes the top bar; the quest badge is
            // recounted as the dialog closes.
            quests.QuestClaimed += OnQuestClaimed;
            quests.QuestClaimed += UpdateTopBar;
            quests.Closing += UpdateQuestHighlight;
            quests.Closed += PlayHudMusic;
        }

        private void PlayHudMusic()
        {
            PrefabSingleton<MusicMan>.Instance.ToScreen(null, null);
        }

        private void OnSalePackSelected(ITile iTile)
        {
            CurrencyProduct product = (iTile as SalePackTile).Item;

            // Incentive products grant free currency directly. Others open the purchase dialog,
            // and its closing re-evaluates the tile and the top bar.
            if (product.IsIncentive)
            {
                IncentiveManager.OnFreeCurrency(product.GetMainType(), UpdateTopBar);
            }
            else
            {
                SalePackDialog salePack = CanvasSingleton<Dialogger>.Instance.SalePackDialog();
                salePack.Closing += UpdateSalePack;
                salePack.Closing += UpdateTopBar;
                salePack.Initialise(product);
            }
        }
    }
}

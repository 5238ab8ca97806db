/*
 * Drives the fighter-selection screen, where the player swipes or taps crumbs to move through
 * their fighters plus one placeholder slot, and then plays, deletes, creates or buys a fighter.
 * m_CurrentIndex is the shared cursor. Current, HasFighter and HasSlot read it, and ScrollTo and
 * the refresh methods re-render the 3D fighters, the crumb strip, the action panel and the VIP
 * quest strip from it. Asynchronous refreshes are joined with a Task counter, and input stays off
 * until every one of them has reported back. Fighter changes are saved to cache and server before
 * the views are rebuilt.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {

    public class FighterManagementHud : HudController {

        /// <summary>
        /// Number of placeholder crumbs added after the real fighters. OnCrumbsExited still caps
        /// the total at m_MaxSlots.
        /// </summary>
        private const int ExtraSlots = 1;

        private FighterManagementPanel m_FighterPanel = null;
        private FighterCrumbPanel m_CrumbPanel = null;
        private BreakoutController m_Breakout = null;
        private DailyMinigameTimer m_DailyMinigame = null;

        private VipQuestPanel m_VipQuestPanel = null;
        private RectTransform m_VipQuestArea = null;

        private UserProfile m_User = null;
        /// <summary>
        /// Position in m_User.Fighters. It may equal Fighters.Count, which means the empty
        /// placeholder slot after the last fighter.
        /// </summary>
        private int m_CurrentIndex = 0;
        private int m_MaxSlots = 0;

        protected override string SubtitleKey { get { return GenericSubtitleKey; } }

        protected override bool AllowNetworkIcon { get { return true; } }
        protected override bool AllowToast { get { return false; } }
        protected override bool AutoLocaliseTitle { get { return true; } }
        protected override bool HandleServerMessages { get { return false; } }

        /// <summary>
        /// Returns null when the cursor is on the placeholder slot, so callers must check
        /// HasFighter before using Id or Name.
        /// </summary>
        private FighterProfile Current { get { return HasFighter ? m_User.Fighters[m_CurrentIndex] : null; } }

        private bool HasFighter { get { return m_CurrentIndex < m_User.Fighters.Count; } }
        /// <summary>
        /// A slot can be owned yet empty. FighterManagementPanel uses this to choose between the
        /// create button and the unlock button.
        /// </summary>
        private bool HasSlot { get { return m_CurrentIndex < m_User.OwnedSlots; } }

        protected override void Awake() {
            base.Awake();

            m_Breakout = SceneController.Instance.GetEnvironment<BreakoutController>();

            m_FighterPanel = GetComponentInChildren<FighterManagementPanel>();
            m_FighterPanel.DeleteFighter += OnDeleteFighter;
            m_FighterPanel.SelectFighter += OnSelectFighter;
            m_FighterPanel.CreateFighter += OnCreateFighter;
            m_FighterPanel.PurchaseSlot += OnPurchaseSlot;

            m_CrumbPanel = GetComponentInChildren<FighterCrumbPanel>();
            m_CrumbPanel.Selected += OnFighterCrumbSelected;

            m_VipQuestPanel = GetComponentInChildren<VipQuestPanel>();
            m_VipQuestArea = m_Transform.FindRect("VipProgress");
            m_VipQuestPanel.Selected += OnVipQuestSelected;

            // Closing the friend panel can complete the invite-friend VIP quest, so the VIP strip
            // is rebuilt whenever it closes.
            m_FriendPanel.Closed += UpdateVipQuests;
            m_FriendPanel.AttemptLogin += () => OnSideMenu(SideMenuBtn.Login);

            m_DailyMinigame = GetComponentInChildren<DailyMinigameTimer>();
            m_DailyMinigame.OnPressed += OnMinigamePressed;

            m_MaxSlots = Data.Instance.Fighter.MaxSlots;

            m_User = GameState.User;
            m_CurrentIndex = 0;

            if (GameState.Fighter != null) {
                // Resumes on the fighter that is currently active in GameState rather than always
                // starting at the first one.
                m_CurrentIndex = m_User.Fighters.IndexOf(GameState.Fighter);
            }
        }

        public override void BeginHud() {
            base.BeginHud();

            m_TopBar.ToggleBackButton(false);
            // The config request is fired with empty success and failure callbacks, so its result
            // is not waited for here.
            Kimura.Instance.GetConfig(() => { }, () => { });

            BeginScreen(true, () => {

                // After the screen is fully up, a pending push redirect to "iap" or "currency" is
                // cleared first and then opens the hard-currency dialog. It is therefore handled
                // only once.
                if(PushHandler.Redirect) {
                    if(PushHandler.RedirectLocation == "iap" || PushHandler.RedirectLocation == "currency") {
                        PushHandler.ResetRedirect();
                        m_TopBar.ShowCurrencyDialog(CurrencyType.Hard);

                    }

                }

            });
        }

        protected override void BeginScreen(bool enableInput = true, System.Action callback = null) {
            // The completion action waits on four Increment calls, one each from the base screen,
            // the fighter controller, the crumbs and the VIP panel. Input is re-enabled only after
            // all four have finished.
            var task = new Task(4, () => {
                ToggleInput(true);
                callback.AttemptInvoke();
            });

            // false keeps the base class from enabling input early. Input is turned on by the task
            // action above.
            base.BeginScreen(false, task.Increment);
            RefreshFighterController(0, task.Increment);
            RefreshFighterCrumbs(task.Increment);
            RefreshVipPanel(task.Increment);

            // Runs synchronously and does not count toward the task, because Initialise and
            // SetSelected take no callback.
            RefreshFighterPanel();

            // Disable the other fighter ensures they are positioned correctly.
            m_Breakout.DisableOtherFighter();
        }

        protected override void LeaveScreen() {
            // Backing out of this screen asks for confirmation to quit the game instead of
            // returning to another screen.
            var dialog = CanvasSingleton<Dialogger>.Instance.Confirm();

            dialog.BtnPrimary += () => {
                dialog.Destroy();

                Game.Quit();
            };

            dialog.SetText("quit-game");
        }

        private void ToggleInput(bool state) {
            ButtonManager.Instance.ToggleInput(state);
        }

        private void RefreshFighterController(int indexDelta, System.Action callback) {
            // indexDelta is -1, 0 or 1 and is passed with the new Current, which is null on the
            // placeholder slot.
            m_Breakout.UpdateFighters(indexDelta, Current, callback);
        }

        private void RefreshFighterCrumbs(System.Action callback) {
            // Existing tiles play an exit transition before being replaced. On first entry there
            // are none, so repopulation starts at once.
            if (m_CrumbPanel.Tiles.Count > 0) {
                m_CrumbPanel.Transition(TransitionType.Exit, TransitionDirection.Backward, () => OnCrumbsExited(callback));
            } else {
                OnCrumbsExited(callback);
            }
        }

        private void RefreshVipPanel(System.Action callback) {
            // VIP status is sampled before and after QuestTracker.UpdateVip so that a change in
            // status during this refresh can be detected.
            bool wasVip = GameState.User.IsVip;
            QuestTracker.UpdateVip();
            bool vipNow = GameState.User.IsVip;

            UpdateTopBar();

            var quests = Data.Instance.Quests.GetVipQuests();

            // When the status changes, a reward dialog shows the first Equipment reward of the
            // last VIP quest.
            if (wasVip != vipNow) {
                RewardDialog dialog = CanvasSingleton<Dialogger>.Instance.VipReward();
                List<Reward> rewards = quests.Last().Rewards;
                Reward reward = rewards.Find(r => r.Type == RewardType.Equipment);
                dialog.Initialise(reward);
            }

            if (!vipNow) {
                // A null entry is appended after the real quests so that the strip gets one extra
                // tile after them.
                quests.Add(null);
                // The callback is handed to Populate only when a fighter is shown. Otherwise it is
                // invoked directly below, so in every branch the caller's task is incremented
                // once.
                m_VipQuestPanel.Populate(quests, TransitionDirection.None, HasFighter ? callback : null);

                if (!HasFighter) {
                    callback.AttemptInvoke();
                }
            } else {
                callback.AttemptInvoke();
            }
        }

        private void RefreshFighterPanel() {
            // The VIP progress area is visible only for non-VIP users who are looking at a real
            // fighter.
            m_VipQuestArea.SetActive(!GameState.User.IsVip && HasFighter);
            m_FighterPanel.Initialise(Current, m_CurrentIndex, HasSlot);

            if (HasFighter) {
                m_CrumbPanel.SetSelected(Current);
                // Reloads the mugshot so that a fighter edited elsewhere shows its current face.
                m_CrumbPanel.Find(Current.Id).ReloadMugshot();
            } else {
                var firstEmptyCrumb = GetFirstEmptyCrumb();
                // On the placeholder slot, the first empty crumb is highlighted instead.
                m_CrumbPanel.SetSelected(firstEmptyCrumb.Id);
            }
        }

        private FighterCrumbTile GetFirstEmptyCrumb() {
            return m_CrumbPanel.Tiles.Find(t => t.IsEmpty);
        }

        private void OnCrumbsExited(System.Action callback) {
            // The user's list is cloned so that placeholder profiles never enter the real fighter
            // list.
            var fighters = m_User.Fighters.Clone();

            // Add extra slots and create fake "empty fighters"
            for (int i = MathsExtensions.Min(fighters.Count + ExtraSlots, m_MaxSlots), emptySlots = fighters.Count; emptySlots < i; emptySlots++) {
                var emptyFighter = new FighterProfile();
                emptyFighter.State.Id = FighterCrumbTile.GetEmptyId(emptySlots);
                fighters.Add(emptyFighter);
            }

            m_CrumbPanel.Populate(fighters, TransitionDirection.Forward, callback);

            if (HasFighter) {
                m_CrumbPanel.SetSelected(Current.Id);
            }
        }

        private void ScrollTo(int newIndex) {
            // Accepts any real fighter index, or exactly one past the last fighter, and never an
            // index at or beyond m_MaxSlots. Out-of-range swipes do nothing.
            if (newIndex >= 0 && newIndex <= m_User.Fighters.Count && newIndex < m_MaxSlots) {
                ToggleInput(false);

                // Three Increment calls are expected: fighter controller, camera and panel show.
                var task = new Task(3, () => {
                    m_Breakout.DisableOtherFighter();
                    ToggleInput(true);
                });

                // Delta and direction are taken from the old index, and m_CurrentIndex must then
                // be updated before RefreshFighterController, because Current reads the new value.
                // For example, going from 1 to 2 gives delta +1 and Forward.
                int indexDelta = (newIndex - m_CurrentIndex).Sign();
                TransitionDirection direction = GetTransitionDirection(m_CurrentIndex, newIndex);

                m_CurrentIndex = newIndex;

                RefreshFighterController(indexDelta, task.Increment);
                m_Breakout.PlayFighterCamera(direction, task.Increment);

                // The panel exits with the old content, is re-initialised for the new index, and
                // then shows again.
                m_FighterPanel.Transition(TransitionType.Exit, direction, () => {
                    RefreshFighterPanel();
                    m_FighterPanel.Show(direction, task.Increment);
                });

                SFXManager.Instance.PlayUISfx(UISfx.Swoosh);
            }
        }

        private void OnMinigamePressed(Interaction eventData) {
            // The button is disabled to stop repeated presses while setup runs. It is enabled
            // again only if setup fails.
            eventData.Button.Toggle(false);

            DailyLeaderboardHud.SetupDailyMinigame(true, () => {
                ToScreen<DailyLeaderboardHud>(true, TransitionDirection.Forward);
            }, () => {
                Debug.Log("Failed to Set up daily minigame!");
                eventData.Button.Toggle(true);
            });
        }

        public void OnBtnSwipe(Interaction eventData) {
            Direction direction = ScrollUtility.GetDirection(eventData.TotalDeltaPos, ScrollDirection.Horizontal);

            // Swiping left moves to the next slot and swiping right moves to the previous one.
            if (direction == Direction.Left) {
                ScrollTo(m_CurrentIndex + 1);
            } else if (direction == Direction.Right) {
                ScrollTo(m_CurrentIndex - 1);
            }
        }

        public void OnBtnNew(Interaction eventData) {
            OnFighterCrumbSelected(GetFirstEmptyCrumb());
        }

        private void OnFighterCrumbSelected(FighterCrumbTile tile) {
            // Any empty tile is redirected to the first empty crumb, so no empty slot beyond it
            // can be chosen.
            if (tile.IsEmpty) {
                tile = GetFirstEmptyCrumb();
            }

            if (m_CrumbPanel.SelectedId != tile.Id) {
                // The tile's list position is used as the fighter index, which relies on the tiles
                // keeping the order of the list passed to Populate in OnCrumbsExited.
                ScrollTo(m_CrumbPanel.Tiles.IndexOf(tile));
            }
        }

        private void OnVipQuestSelected(VipQuestTile tile) {
            // Only the current quest and completed quests respond. The analytics tag is the
            // quest's position in the VIP list.
            if (tile.IsEnabled) {
                List<Quest> quests = Data.Instance.Quests.GetVipQuests();
                int index = quests.IndexOf(tile.Item);
                MMAFAnalytics.Instance.Button("vip:" + index);

                Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
                dialog.ForceText(tile.Item.Requirement.Summary);
                dialog.ForceTitle(tile.Item.Name, true);

                if (tile.IsCurrent) {
                    dialog.BtnPrimary += () => {
                        // The Closed handler is added inside the button handler, so the quest
                        // action runs after the dialog has finished closing, and only for the
                        // current quest.
                        dialog.Closed += () => OnVipQuestAction(tile);
                        dialog.Close();
                    };
                }
            }
        }

        private void OnVipQuestAction(VipQuestTile tile) {
            // Assumes every VIP quest carries a QuestVipRequirement, because the result of the
            // "as" cast is used without a check.
            QuestVipRequirement requirement = tile.Item.Requirement as QuestVipRequirement;

            if (requirement.VipType == QuestVipType.Login) {
                OnSideMenu(SideMenuBtn.Login);
            } else if (requirement.VipType == QuestVipType.Facebook) {
                Device.ShowWebpage("https://facebook.com/ExampleFightGame", () => {
                    // The shown flag is set after the page is shown, and the VIP strip is then
                    // rebuilt so the quest can register as done.
                    QuestVipRequirement.ShownFacebook = true;
                    UpdateVipQuests();
                });

            } else if (requirement.VipType == QuestVipType.Twitter) {
                Device.ShowWebpage("https://twitter.com/examplefightgame", () => {
                    QuestVipRequirement.ShownTwitter = true;
                    UpdateVipQuests();
                });
            } else if (requirement.VipType == QuestVipType.InviteFriend) {
                // The friend panel opens in search state. Its Closed event, subscribed in Awake,
                // triggers UpdateVipQuests.
                m_FriendPanel.SetDefaultState(FriendPanel.State.Search);
                m_FriendPanel.OnBtnShow(null);
            }
        }

        private void UpdateVipQuests() {
            ToggleInput(false);

            RefreshVipPanel(() => {
                ToggleInput(true);
            });

            // Called outside the callback because the VIP area's visibility depends on the VIP
            // status that RefreshVipPanel may have just changed.
            RefreshFighterPanel();
        }

        private void OnDeleteFighter() {
            // m_CurrentIndex is left unchanged, so the next fighter moves into view. For example,
            // with [A,B,C] and index 1, deleting B shows C. Deleting the last fighter leaves the
            // cursor on the placeholder slot.
            GameState.User.RemoveFighter(Current.Id);
            GameState.SaveToCache();
            GameState.SaveToServer();

            ToggleInput(false);

            // The completion action waits for two Increment calls, one from the fighter controller
            // and one from the crumbs, and then refreshes the panel and re-enables input.
            var task = new Task(2, () => {
                RefreshFighterPanel();
                ToggleInput(true);
            });

            RefreshFighterController(0, () => {
                m_Breakout.DisableOtherFighter();
                task.Increment();
            });

            RefreshFighterCrumbs(task.Increment);
        }

        private void OnSelectFighter() {

            if(Kimura.AllowLogs) {
                Debug.Log("Start Select Fighter");
            }

            HudController.CleanupChallenges();
            GameState.User.SetActiveFighter(Current.Id);
            GameState.User.SetStatus(PlayerStatus.InGym, false);

            // Carries the session's cheat flag onto the user before the save below sends it to the
            // server.
            if (GameState.Cheated) {
                GameState.User.Cheated = true;
            }

            ButtonManager.Instance.ToggleInput(false);

            // The switch request is made only after the save has called back, so the active
            // fighter and status set above are sent first.
            GameState.SaveToServer(() => {

                if(Kimura.AllowLogs) {
                    Debug.Log("Select Fighter save fighter callback");
                }

                Kimura.Instance.SwitchFighter(
                    GameState.User.ActiveFighter,
                    () => {

                        if(Kimura.AllowLogs) {
                            Debug.Log("success to switch fighter");
                        }

                        ToEnvironment("GymEnvironment", TransitionDirection.Backward, () => {
                            ToScreen<GymHud>(true, TransitionDirection.Forward);
                        }, true);
                    },
                    () => {

                        if (Kimura.AllowLogs) {
                            Debug.Log("Failed to switch fighter");
                            }

                            // If the switch fails, the message from Kimura is shown. The continue
                            // button still goes to the gym, so both outcomes end on GymHud.
                            Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
                        dialog.SetTitle("switching-fighter");
                        dialog.ForceText(Kimura.Message);
                        dialog.SetBtnPrimaryText("friend-continue");

                        ButtonManager.Instance.ToggleInput(true);

                        dialog.BtnPrimary += () => {

                            CanvasSingleton<Dialogger>.Instance.DestroyDialog();

                                ToEnvironment("GymEnvironment", TransitionDirection.Backward, () => {
                                    ToScreen<GymHud>(true, TransitionDirection.Forward);
                                }, true);

                            };

                        }
                    );

            });

        }

        private void OnCreateFighter() {
            ToScreen<FighterPresetHud>(true, TransitionDirection.Forward);
        }

        private void OnPurchaseSlot() {
            // The price depends on the slot index, the same index FighterManagementPanel uses to
            // display the cost.
            Cost cost = Data.Instance.Fighter.GetSlotCost(m_CurrentIndex);

            if (cost.CanAfford()) {
                // Currency is spent and the top bar refreshed before the slot is unlocked, and the
                // player then goes straight to fighter creation.
                cost.Spend();
                UpdateTopBar();
                m_User.UnlockSlot();
                MMAFAnalytics.Instance.FighterBought(cost.Price, m_CurrentIndex);
                OnCreateFighter();
            } else {
                CanvasSingleton<Dialogger>.Instance.NotEnoughFunds("a Fighter Slot", CurrencyType.Hard, m_TopBar);
            }
        }

        private static TransitionDirection GetTransitionDirection(int oldIndex, int newIndex) {
            // Equal indexes give Backward.
            return oldIndex < newIndex ? TransitionDirection.Forward : TransitionDirection.Backward;
        }

    }

}

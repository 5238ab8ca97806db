/*
 * Drives the combat screen by forwarding match state to two fighter panels (player on the left,
 * opponent on the right), a lock button, a turn timer and an objective display, and by raising
 * events when the player selects a skill, locks, skips or quits. Awake caches the child components
 * and subscribes to skill events, BeginHud puts everything into a hidden starting state, and
 * Initialise then fills the profiles and attaches the caller's impact and KO handlers to the
 * ExchangeManager. StartExchange collects each side's chosen skill objects and runs the exchange
 * coroutine on this HUD. Pause, escape and back-to-title input only act while the timer is
 * interactable and the exchange reports Complete. Leaving combat goes through CleanupCombat and
 * GoToNextScene, which picks the next screen from the training, story, quit and match-type flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Combat HUD that forwards state updates to its child widgets and relays player input outward
    /// through its events.
    /// </summary>
    public class CombatHud : HudController
    {
        // Events
        public event Action<CombatSkillItem> SkillSelected = delegate {};
        /// <summary>
        /// Raised by OnBtnLock after lock input is turned off.
        /// </summary>
        public event Action LockPressed = delegate {};
        /// <summary>
        /// Raised by OnBtnSkipIbr after the skip button is hidden.
        /// </summary>
        public event Action SkipIbr     = delegate {};
        /// <summary>
        /// Raised through AttemptInvoke on both quit paths: OnBackToTitle and the quit branch of
        /// OptionsClosed.
        /// </summary>
        public event Action QuitPressed = delegate {};

        /// <summary>
        /// Looked up by child name in Awake and shown or hidden only through ToggleSkipIbr.
        /// </summary>
        private RectTransform m_BtnSkipIbr;

        /// <summary>
        /// Taken from this same GameObject, not from a child; its Complete flag is what
        /// CanPerformExchange reports.
        /// </summary>
        private ExchangeManager   m_Exchange;
        private ObjectiveDisplay  m_ObjectiveDisplay;
        private FighterPanel      m_OpponentPanel;
        private FighterPanel      m_PlayerPanel;
        private CombatLockButton  m_LockButton;
        /// <summary>
        /// Hosts the pause button; its IsInteractable result gates GoToPrevious, OnBtnEscape and
        /// OnBackToTitle.
        /// </summary>
        private CombatTimer       m_Timer;

        // Init

        protected override bool AllowNetworkIcon { get { return true; } }

        protected override bool AllowToast { get { return false; } }

        public CombatStatusPanel OpponentProfile
        {
            get { return m_OpponentPanel.Profile; }
        }

        public CombatStatusPanel PlayerProfile
        {
            get { return m_PlayerPanel.Profile; }
        }

        /// <summary>
        /// Read by the pause, escape and back-to-title handlers and by the server quit check, so
        /// input is ignored while an exchange is in progress.
        /// </summary>
        public bool CanPerformExchange
        {
            get { return m_Exchange.Complete; }
        }

        public CombatHudEffects Fx { get; private set; }

        public DamageOverlay Bleed { get; private set; }

        public CombatAd CombatAd { get; private set; }

        // Init

        protected override void Awake()
        {
            base.Awake();

            // Clears the static KO minigame counter each time a combat HUD wakes, so a count from
            // an earlier fight does not carry into this one.
            CombatKoMinigame.Count = 0;

            Bleed            = GetComponentInChildren<DamageOverlay>();
            CombatAd         = GetComponentInChildren<CombatAd>();
            m_Exchange       = GetComponent<ExchangeManager>();
            m_ObjectiveDisplay = GetComponentInChildren<ObjectiveDisplay>();
            // Found by the child name given, so the child must keep that name for ToggleSkipIbr to
            // work.
            m_BtnSkipIbr       = transform.FindRect("BtnSkipIbr");
            m_LockButton     = GetComponentInChildren<CombatLockButton>();
            m_Timer          = GetComponentInChildren<CombatTimer>();
            // The right panel is the opponent and the left is the player; UpdateRightSkills and
            // UpdateLeftSkills rely on the same mapping.
            m_OpponentPanel  = m_Transform.FindComponent<FighterPanel>("RightPanel");
            m_PlayerPanel    = m_Transform.FindComponent<FighterPanel>("LeftPanel");
            // Only player slots are wired to selection, so tapping an opponent skill never raises
            // SkillSelected.
            m_PlayerPanel.SkillSlots.ForEach(delegate(CombatSkillItem s)
            {
                s.Selected += OnSkillSelected;
            });

            Fx = GetComponentInChildren<CombatHudEffects>();

            // Hold handlers go on both panels' slots, so holding any skill, yours or the
            // opponent's, expands details across the board.
            var items = GetAllSkillItems();
            items.ForEach(s => s.HeldDown += OnSkillHeld);
            items.ForEach(s => s.HeldUp   += OnSkillUp);
        }

        // Main Methods

        public override void BeginHud()
        {
            base.BeginHud();

            // When arriving from VoidHud, a dialog left open by that screen is closed before
            // combat starts.
            if (MonoSingleton<SceneController>.Instance.PreviousHud == typeof(VoidHud).Name)
            {
                CanvasSingleton<Dialogger>.Instance.CloseDialog();
            }

            CanvasSingleton<Server>.Instance.ToggleIconStyle(true);

            // Sets the starting state: lock icon and input off, objectives, skip button and
            // settings button hidden, skills moved offscreen instantly, and bleed, lock, timer and
            // profiles off until the flow turns them on.
            m_LockButton.ToggleIcon(false);
            m_LockButton.Toggle(false);
            ToggleObjectives(false);
            ToggleSkipIbr(false);
            HideSkills(true, false);
            ToggleBtnSettings(false);
            ToggleAll(false);

            // Runs only after every widget has been hidden, so the screen transition shows nothing
            // left over from a previous fight.
            BeginScreen(true);
        }

        /// <summary>
        /// Expects Awake to have run, since it uses the cached panels, lock button and exchange
        /// manager.
        /// </summary>
        public void Initialise(Match match, float turnTime, Action<CruncherResult> impactHandler, Action<bool, CruncherResult, Action> koAttempt)
        {
            // Display info
            m_OpponentPanel.Profile.Initialise(match.Opponent);
            m_PlayerPanel.Profile.Initialise(match.Player);
            m_LockButton.SetMaxTurnTime(turnTime);
            // Refreshes after the max turn time is set, so the timer shows the new limit.
            RefreshTimer();

            // The caller's handlers receive each CruncherResult impact and each KO attempt raised
            // by the exchange.
            m_Exchange.Impact    += impactHandler;
            m_Exchange.KOAttempt += koAttempt;

            // Training
            var session = Singleton<TrainingInfo>.Instance.Session;
            // Only non-gatekeeper training sessions hide deck counts and show objectives;
            // gatekeeper sessions keep the regular layout.
            if (Singleton<TrainingInfo>.Instance.InTraining && !session.IsGatekeeper)
            {
                // Deck count is not shown in training.
                m_OpponentPanel.Profile.ToggleDeckCount(false);
                m_PlayerPanel.Profile.ToggleDeckCount(false);

                // Objectives
                m_ObjectiveDisplay.Initialise<TrainingObjective>(session.Objectives);
                ToggleObjectives(true);
            }

            // Onboarding tutorials
            GameLocation location = Singleton<CombatInfo>.Instance.Match.Location;
            // Only tournament and quick fights clear and count their onboarding tutorial; other
            // locations leave tutorial progress untouched.
            if (location == GameLocation.Tournament)
            {
                GameState.User.Tutorial.RemoveOnboardingIds(TutorialArea.TournamentFight);
                GameState.User.Tutorial.IncreaseOnboardingCount(TutorialArea.TournamentFight);
            }
            else if (location == GameLocation.Quick)
            {
                GameState.User.Tutorial.RemoveOnboardingIds(TutorialArea.QuickFight);
                GameState.User.Tutorial.IncreaseOnboardingCount(TutorialArea.QuickFight);
            }
        }

        /// <summary>
        /// Updates the lock button state and then calls the callback straight away, with no wait or
        /// animation in between.
        /// </summary>
        public void ShowCoinStatus(Category playerState, Category opponentState, Action callback)
        {
            UpdatePlayerState(playerState, opponentState);
            callback.AttemptInvoke();
        }

        public void ShowAdvert(float duration, Action callback, bool withCamera)
        {
            CombatAd.Show(withCamera, duration, callback);
        }

        public void UpdatePlayerState(Category playerState, Category opponentState)
        {
            m_LockButton.SetState(playerState, opponentState);
        }

        public void UpdatePanelEffects(ResultEffects player, ResultEffects opponent)
        {
            OpponentProfile.UpdateEffects(opponent);
            PlayerProfile.UpdateEffects(player);
        }

        public List<CombatSkillItem> GetOpponentSkills()
        {
            return m_OpponentPanel.SkillSlots;
        }

        public List<CombatSkillItem> GetPlayerSkills()
        {
            return m_PlayerPanel.SkillSlots;
        }

        public List<CombatSkillItem> GetSkills(bool isPlayer)
        {
            return isPlayer ? GetPlayerSkills() : GetOpponentSkills();
        }

        /// <summary>
        /// Builds one list from both panels, with opponent slots first and player slots second.
        /// </summary>
        public List<CombatSkillItem> GetAllSkillItems()
        {
            return new List<List<CombatSkillItem>>
            {
                m_OpponentPanel.SkillSlots,
                m_PlayerPanel.SkillSlots
            }.Flatten();
        }

        public void UpdateTimers(float turnTime)
        {
            m_LockButton.UpdateTimer(turnTime);
        }

        public void UpdateTimerBars(float player, float opponent)
        {
            m_LockButton.UpdateBars(player, opponent);
        }

        public void UpdateDeckCount(int playerUsed, int opponentUsed)
        {
            m_OpponentPanel.Profile.UpdateDeckCount(opponentUsed);
            m_PlayerPanel.Profile.UpdateDeckCount(playerUsed);
        }

        /// <summary>
        /// Both flags go to each panel unchanged; BeginHud and the server quit path pass (true,
        /// false), while pausing passes (true, true).
        /// </summary>
        public void HideSkills(bool instant, bool inactive)
        {
            m_OpponentPanel.MoveSkillsOffscreen(instant, inactive);
            m_PlayerPanel.MoveSkillsOffscreen(instant, inactive);
        }

        /// <summary>
        /// Panels always move back to their start positions; withFx only decides whether an intro
        /// effect also plays.
        /// </summary>
        public void ShowSkills(bool withFx = true)
        {
            m_OpponentPanel.MoveSkillsToStart();
            m_PlayerPanel.MoveSkillsToStart();

            if (withFx)
            {
                var match = Singleton<CombatInfo>.Instance.Match;
                var info  = Singleton<CombatInfo>.Instance.Info;

                // Turn 1 always plays the fight effect. On later turns only sparring with a turn
                // limit plays the turns effect, with the count of turns left; for example,
                // info.TurnCount 10 and match.TurnCount 3 shows 7. Every other case plays nothing.
                if (match.TurnCount == 1)
                {
                    Fx.PlayFxFight();
                }
                else
                {
                    if (Singleton<TrainingInfo>.Instance.IsSparring)
                    {
                        if (!info.IsInfiniteTurns)
                        {
                            Fx.PlayFxTurns(info.TurnCount - match.TurnCount);
                        }
                    }
                }
            }
        }

        public void InitialiseSkills(List<Skill> player, List<Skill> opponent, List<Skill> playerFeint, List<Skill> opponentFient, Action callback)
        {
            // Hands the callback to a counter of two; each panel increments it once its skills are
            // set, so the callback depends on both panels finishing.
            var r = new Task(2, callback);
            m_OpponentPanel.InitialiseSkills(opponent, opponentFient, () => r.Increment());
            m_PlayerPanel.InitialiseSkills(player, playerFeint, () => r.Increment());
        }

        public void CheckSkillAvailability(TurnTracker player, TurnTracker opponent)
        {
            // The flag differs per side: false for the opponent panel and true for the player
            // panel.
            m_OpponentPanel.CheckSkillAvailability(opponent, false);
            m_PlayerPanel.CheckSkillAvailability(player, true);
        }

        public void UpdateInfoPanels(int playerHealth, TurnTracker playerTracker, int opponentHealth, TurnTracker opponentTracker)
        {
            m_OpponentPanel.UpdateHud(opponentHealth, opponentTracker);
            m_PlayerPanel.UpdateHud(playerHealth, playerTracker);
        }

        public void UpdatePlayerPanel(int health, TurnTracker tracker)
        {
            m_PlayerPanel.UpdateHud(health, tracker);
        }

        public void HighlightOpponentSkill(int index, bool withfx = true)
        {
            // Effects are optional for opponent highlights, while HighlightPlayerSkill always
            // passes true.
            m_OpponentPanel.HighlightSkill(index, withfx);
        }

        public void HighlightPlayerSkill(int index)
        {
            m_PlayerPanel.HighlightSkill(index, true);
        }

        public void UpdateSkills(CombatSkill player, CombatSkill opponent)
        {
            // A null skill leaves that side's panel as it is, so one side can be updated alone.
            if (opponent != null) m_OpponentPanel.UpdateSkillInfo(opponent);
            if (player != null) m_PlayerPanel.UpdateSkillInfo(player);
        }

        /// <summary>
        /// Scans opponent slots in order and updates only the first whose skill Id matches: it
        /// marks the secondary as used, sets the effect flag and counts, and returns that skill. It
        /// returns null when no slot matches or the panel has no slots.
        /// </summary>
        public Skill UpdateRightSkills(string id, bool active, List<int> count)
        {
            for (var i = 0; i < m_OpponentPanel.SkillSlots.Count; i++)
            {
                var skill = m_OpponentPanel.SkillSlots[i].Skill;

                if (skill.Id == id)
                {
                    skill.SecondaryUsed = true;
                    skill.EffectActive  = active;
                    skill.EffectCount   = count;

                    return skill;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as UpdateRightSkills but over the player panel, and it also logs the size of
        /// the count list.
        /// </summary>
        public Skill UpdateLeftSkills(string id, bool active, List<int> count)
        {
            for (var i = 0; i < m_PlayerPanel.SkillSlots.Count; i++)
            {
                var skill = m_PlayerPanel.SkillSlots[i].Skill;

                if (skill.Id == id)
                {
                    Debug.Log("Setting count of : " + count.Count);
                    skill.SecondaryUsed = true;
                    skill.EffectActive  = active;
                    skill.EffectCount   = count;

                    return skill;
                }
            }

            return null;
        }

        public void BeginHealthDrains()
        {
            m_OpponentPanel.Profile.BeginHealthDrain();
            m_PlayerPanel.Profile.BeginHealthDrain();
        }

        /// <summary>
        /// Covers bleed, lock, timer and both profiles only; objectives, the skip button, skills
        /// and the settings button need their own toggles.
        /// </summary>
        public void ToggleAll(bool state)
        {
            ToggleBleed(state);
            ToggleLock(state);
            ToggleTimer(state);
            TogglePanels(state, state);
        }

        public void ToggleBleed(bool state)
        {
            Bleed.SetActive(state);
        }

        /// <summary>
        /// Shows the button and sets its input with the same state, so turning the lock on also
        /// sends true to the button's Toggle.
        /// </summary>
        public void ToggleLock(bool state)
        {
            m_LockButton.SetActive(state);
            DisableLockInput(state);
        }

        /// <summary>
        /// Passes the state straight to the lock button's Toggle; BeginHud and OnBtnLock call that
        /// Toggle with false.
        /// </summary>
        public void DisableLockInput(bool state)
        {
            m_LockButton.Toggle(state);
        }

        /// <summary>
        /// Switches the lock button's timer and the separate timer object together, so they stay in
        /// step.
        /// </summary>
        public void ToggleTimer(bool state)
        {
            m_LockButton.ToggleTimer(state);
            m_Timer.SetActive(state);
        }

        /// <summary>
        /// The settings button is the timer's pause button.
        /// </summary>
        public void ToggleBtnSettings(bool state)
        {
            m_Timer.ToggleBtnPause(state);
        }

        public void ToggleObjectives(bool state)
        {
            m_ObjectiveDisplay.Toggle(state);
        }

        public void RefreshObjectives()
        {
            m_ObjectiveDisplay.Refresh();
        }

        public void RefreshTimer()
        {
            m_Timer.Refresh();
        }

        public void TogglePanels(bool left, bool right)
        {
            // Left is the player profile and right is the opponent profile, matching the panel
            // layout found in Awake.
            PlayerProfile.SetActive(left);
            OpponentProfile.SetActive(right);
        }

        public void StartExchange(TurnTracker leftTracker, TurnTracker rightTracker, List<CruncherResult> results, CagePosition bottomPos, CagePosition topPos)
        {
            // Grab skill objects
            var op = ResetSkills(m_OpponentPanel, rightTracker);
            // Each side's chosen skills are collapsed and put back in position before the exchange
            // animates them.
            var pl = ResetSkills(m_PlayerPanel, leftTracker);

            // Do we want the status bars to attack?
            if (results.Count > 0)
            {
                op.Add(m_OpponentPanel.Profile.gameObject);
                pl.Add(m_PlayerPanel.Profile.gameObject);
            }

            // Start
            StartCoroutine(m_Exchange.StartExchange(pl, op, results, bottomPos, topPos));
        }

        public void EndExchange()
        {
            m_OpponentPanel.ResetMoves();
            m_PlayerPanel.ResetMoves();
        }

        /// <summary>
        /// Returns one GameObject per chosen skill, in the tracker's ChosenSkills order; with no
        /// chosen skills it returns an empty list.
        /// </summary>
        private List<GameObject> ResetSkills(FighterPanel panel, TurnTracker tracker)
        {
            var objs = new List<GameObject>();
            var info = tracker.ChosenSkills;

            for (int i = 0; i < info.Count; i++)
            {
                var c = panel.GetSkillItem(info[i]);
                c.HideDetailed();
                c.ResetPosition(true);

                objs.Add(c.gameObject);
            }

            return objs;
        }

        public void DisableHighlights()
        {
            m_OpponentPanel.DisableAllHighlights();
            m_PlayerPanel.DisableAllHighlights();
        }

        public void ToggleSkills(bool state)
        {
            m_OpponentPanel.ToggleSkills(state);
            m_PlayerPanel.ToggleSkills(state);
        }

        public void DeactivateLockIcon()
        {
            m_LockButton.ToggleIcon(false);
        }

        protected override void ToScreen(string screen, string camera, TransitionDirection direction)
        {
            // Clears the camera disabler before the base transition runs.
            MonoSingleton<CameraMan>.Instance.Disabler.Clear();
            base.ToScreen(screen, camera, direction);
        }

        public void OnBothLocked(Action callback)
        {
            // Waits on the lock button only while it is active in the hierarchy; otherwise it
            // calls back at once, so a hidden lock button never stalls the flow.
            if (m_LockButton.gameObject.activeInHierarchy)
                m_LockButton.OnBothLocked(callback);
            else
                callback.AttemptInvoke();
        }

        public void OnBtnPause(Interaction eventData)
        {
            OnGamePaused();
        }

        public void OnBtnLock(Interaction eventData)
        {
            m_LockButton.Toggle(false);

            LockPressed();
        }

        private void OnSkillSelected(CombatSkillItem item)
        {
            SkillSelected(item);
        }

        // Bring back items to de-clutter
        private void OnSkillHeld(CombatSkillItem item)
        {
            // Get list
            var list = GetAllSkillItems();

            // Remove items not bothering with
            list.RemoveAll(s => !s.Skill.HasSecondary() && !s.Skill.HasWeakness());

            // Make sure our item is there
            if (list.Contains(item) == false)
                list.Add(item);

            // Bring them back
            list.ForEach(s => s.ShowDetailed());
        }

        /// <summary>
        /// Collapses details on every slot, including slots that OnSkillHeld filtered out and never
        /// expanded.
        /// </summary>
        private void OnSkillUp(CombatSkillItem item)
        {
            // Hide them again
            var list = GetAllSkillItems();
            list.ForEach(s => s.HideDetailed());
        }

        public void ToggleSkipIbr(bool state)
        {
            m_BtnSkipIbr.SetActive(state);
        }


        public void OnBtnSkipIbr(Interaction eventData)
        {
            // Hides the button before raising the event, so the skip is offered once per showing.
            ToggleSkipIbr(false);

            SkipIbr();
        }

        protected override void HandleServerMessage()
        {
            var match = Singleton<CombatInfo>.Instance.Match;
            // Only runs for a PvP match with an active challenge.
            if (match != null && match.Type == MatchType.PvP && MonoSingleton<Kimura>.Instance.Challenge != null)
            {
                // Passes when an exchange can run or a minigame is in progress.
                if (CanPerformExchange || (!CanPerformExchange && m_Exchange.HasMinigame))
                {
                    if (MonoSingleton<Kimura>.Instance.MessageStack.Count > 0)
                    {
                        //look for quit challenges with the correct session id
                        List<ServerMessage> challengeMessages = MonoSingleton<Kimura>.Instance.MessageStack.FindAll(m => m.Type == ServerMessageType.Challenge);
                        // Keeps only challenge messages that cast to ChallengeMessage; failed
                        // casts come back as null and are removed on the next line.
                        var messagesAsChallenge = challengeMessages.Extract(m => m as ChallengeMessage);
                        messagesAsChallenge.RemoveAll(c => c == null);
                        if (messagesAsChallenge.Count > 0)
                        {

                            List<ChallengeMessage> quitChallenges = messagesAsChallenge.FindAll(c => c.MessageState == ChallengeState.Quit);
                            if (quitChallenges.Count > 0)
                            {
                                // Only the first quit message whose session id matches the current
                                // challenge is handled; quit messages for other sessions stay on
                                // the stack.
                                ChallengeMessage challengeMessage = quitChallenges.Find(q => q.SessionId == MonoSingleton<Kimura>.Instance.Challenge.SessionId);
                                if (challengeMessage != null)
                                {
                                    // The combat manager is located by object name, so nothing
                                    // happens if no object with that name exists.
                                    GameObject obj = GameObject.Find("CombatManager");
                                    if (obj != null)
                                    {

                                        var combatManager = obj.GetComponent<CombatManager>();
                                        if (combatManager != null)
                                        {
                                            // If the match already ended, the quit message is left
                                            // alone. Otherwise the skills are hidden, the message
                                            // is consumed, the player is awarded the win, the
                                            // challenge is marked Quit, the minigame and dialog
                                            // are cleared, and the match is ended. The result is
                                            // set before MatchOver is called.
                                            if (!match.MatchOver)
                                            {
                                                HideSkills(true, false);

                                                //we didn't receive a match result, reward player
                                                MonoSingleton<Kimura>.Instance.MessageStack.Remove(challengeMessage);
                                                match.SetResult(match.Player, WinType.Any);

                                                //inform the server
                                                MonoSingleton<Kimura>.Instance.Challenge.SetState(ChallengeState.Quit);
                                                m_Exchange.DestroyMinigame();
                                                CanvasSingleton<Dialogger>.Instance.CloseDialog();
                                                combatManager.MatchOver();
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        // Events

        protected override void GoToPrevious()
        {
            // Back navigation only opens the pause dialog; it is ignored during an exchange or
            // while the timer is not interactable.
            if (m_Timer.IsInteractable() && CanPerformExchange)
            {
                OnGamePaused();
            }
        }

        protected override void OnBtnEscape()
        {
            if (m_Timer.IsInteractable() && CanPerformExchange)
            {
                // An open dialog takes priority: it is closed only if closeable, and pause is not
                // opened on the same press.
                if (CanvasSingleton<Dialogger>.Instance.HasDialog)
                {
                    if (CanvasSingleton<Dialogger>.Instance.HasCloseableDialog())
                    {
                        CanvasSingleton<Dialogger>.Instance.CloseDialog();
                    }
                }
                else
                {
                    OnGamePaused();
                }
            }
        }

        protected override void OnBackToTitle()
        {
            if (m_Timer.IsInteractable() && CanPerformExchange)
            {
                // Listeners hear about the quit before the HUD is hidden and cleaned up;
                // CombatInfo is cleared last, just before the base transition.
                QuitPressed.AttemptInvoke();

                ToggleAll(false);
                CleanupCombat();

                GameState.User.SetStatus(PlayerStatus.InGym);
                Singleton<CombatInfo>.Instance.Clear();
                base.OnBackToTitle();
            }
        }

        private void OnGamePaused()
        {
            var match = Singleton<CombatInfo>.Instance.Match;

            // Hide skills
            if (match.Type != MatchType.PvP && match.Type != MatchType.Spectate && match.Type != MatchType.Tutorial && match.Location != GameLocation.RankedQuick)
            {
                HideSkills(true, true);
            }

            PrefabSingleton<TutorialManager>.Instance.SetPreviousTag();

            // Paused
            var director = Singleton<CombatInfo>.Instance.Director;

            // A finished tutorial gets the full pause dialog with quit; an unfinished one gets
            // tutorial settings, but only while the lock button is active. Otherwise no dialog
            // opens.
            if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                PrefabSingleton<Audio>.Instance.PauseAll(false);
                // PvP and RankedQuick keep time running, since the opponent is not paused; other
                // matches freeze until Closing resets the scale.
                if (match.Type != MatchType.PvP && match.Location != GameLocation.RankedQuick)
                    Time.timeScale = 0;
                var dialog = CanvasSingleton<Dialogger>.Instance.Pause();
                dialog.TogglePvpInfo(match.Type == MatchType.PvP || match.Location == GameLocation.RankedQuick);
                dialog.SetBtnSecondaryText("quit-secondary");
                dialog.SetBtnPrimaryText("quit-primary");
                dialog.SetTitle(director.QuitTitle);
                dialog.SetText(director.QuitBody);

                // The lambdas capture the variable itself, so when Closed fires, OptionsClosed
                // sees true only if the primary button ran first.
                bool quit = false;
                dialog.Closing += ResetTimeScale;
                dialog.Closed += () => OptionsClosed(quit);
                dialog.Closed += PrefabSingleton<TutorialManager>.Instance.SetButtonManagerTag;

                dialog.BtnPrimary += () => 
                                     {
                    //remove the trainer, we've skipped the massclick stuff
                    PrefabSingleton<TutorialManager>.Instance.KillHands();
                    // Unhooks the tutorial tag restore before closing, so quitting does not
                    // restore the button manager tag.
                    dialog.Closed -= PrefabSingleton<TutorialManager>.Instance.SetButtonManagerTag;
                    quit = true;
                    dialog.Close();
                };

            }
            else if (m_LockButton.isActiveAndEnabled)
            {
                PrefabSingleton<Audio>.Instance.PauseAll(false);
                if (match.Type != MatchType.PvP && match.Location != GameLocation.RankedQuick)
                    Time.timeScale = 0;
                var dialog = CanvasSingleton<Dialogger>.Instance.TutorialSettings();
                bool quit = false;
                dialog.Closing += ResetTimeScale;
                dialog.Closed += PrefabSingleton<TutorialManager>.Instance.SetButtonManagerTag;

                dialog.BtnPrimary += () =>
                    {
                        //remove the trainer
                        PrefabSingleton<TutorialManager>.Instance.KillHands();
                        dialog.Closed -= PrefabSingleton<TutorialManager>.Instance.SetButtonManagerTag;
                        quit = true;
                        dialog.Close();
                    };

                // On the tutorial path, quit goes through OnBackToTitle, which only acts if the
                // timer is interactable and the exchange is complete; otherwise it resumes as in
                // OptionsClosed(false).
                dialog.Closed += () =>
                    {
                        if (quit)
                        {
                            OnBackToTitle();
                        }
                        else
                        {
                            OptionsClosed(quit);
                        }
                    };
            }
        }

        void ResetTimeScale()
        {
            Time.timeScale = 1;
        }

        private void OptionsClosed(bool quit)
        {
            // The quit branch is reached only from the full pause dialog; the tutorial dialog
            // routes its quit to OnBackToTitle instead.
            if (quit)
            {
                CanvasSingleton<Dialogger>.Instance.DestroyDialog();

                QuitPressed.AttemptInvoke();

                FastQuit();
            }
            else
            {
                PrefabSingleton<Audio>.Instance.PauseAll(true);

                var match = Singleton<CombatInfo>.Instance.Match;

                // Skills come back without effects, and only for the match types whose skills
                // OnGamePaused hid.
                if (match != null && match.Type != MatchType.PvP && match.Type != MatchType.Spectate && match.Type != MatchType.Tutorial && match.Location != GameLocation.RankedQuick)
                {
                    // Skills force us to not
                    ShowSkills(false);
                }
            }
        }

        //rewards for matches will be handled on return to to gym/story/training through the MatchState check
        private void CleanupCombat()
        {
            // Shared by OnBackToTitle and GoToNextScene. It clears the challenge, stops audio,
            // camera and effects, removes the minigame, plays the exit animation and moves skills
            // offscreen instantly.
            MonoSingleton<Kimura>.Instance.ClearChallenge();

            PrefabSingleton<SFXManager>  .Instance.StopTimerBeep();
            MonoSingleton<CameraMan>     .Instance.CageCam.Stop();
            PrefabSingleton<VoiceManager>.Instance.Stop();

            PrefabSingleton<EffectManager>.Instance.ClearWorldEffects();

            m_Exchange.DestroyMinigame();
            Fx.MurderAllFx();

            m_Animation.Play(TransitionType.Exit, TransitionDirection.Forward);
            m_OpponentPanel.MoveSkillsOffscreen(true, false);
            m_PlayerPanel.MoveSkillsOffscreen(true, false);
            
            ToggleObjectives(false);
        }

        /// <summary>
        /// The normal end-of-match path; passing false means the next screen is chosen as for a
        /// completed fight.
        /// </summary>
        public void LeaveCombat()
        {
            // Go back to proper screen
            GoToNextScene(false);
        }

        /// <summary>
        /// CombatInfo is cleared only after GoToNextScene, because that method still reads InStory,
        /// JustWon and Match.
        /// </summary>
        public void FastQuit()
        {
            ToggleAll(false);

            GameState.User.SetStatus(PlayerStatus.InGym);

            // Go back to proper screen
            GoToNextScene(true);

            // Clean up
            Singleton<CombatInfo>.Instance.Clear();
        }

        private void GoToNextScene(bool quit)
        {
            CleanupCombat();

            // Counts a story loss only once the tutorial is complete.
            if (Singleton<CombatInfo>.Instance.InStory && PrefabSingleton<TutorialManager>.Instance.IsComplete() && !Singleton<CombatInfo>.Instance.JustWon)
            {
                PrefabSingleton<OnboardingManager>.Instance.IncreaseLoseCount();
            }

            // Go to reward screen, not matter if lost or won
            if (Singleton<TrainingInfo>.Instance.InTraining)
            {
                // Training records a last path built from the sparring area; quitting clears the
                // training session and returns to session select, while finishing goes to rewards.
                var tuples = Singleton<TrainingInfo>.Instance.GetSessionAs<SparringSession>();

                MonoSingleton<SceneController>.Instance.SetLastPath("Combat" + tuples.Area);

                if (quit)
                {
                    Singleton<TrainingInfo>.Instance.Clear(false);
                    this.ToScreen<SessionSelectHud>(true, TransitionDirection.Forward);
                }
                else
                {
                    this.ToScreen<RewardsHud>(true, TransitionDirection.Forward);
                }
            }
            else if (Singleton<CombatInfo>.Instance.InStory && !PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                // In the story tutorial, a loss restarts the same story node behind a loading
                // dialog, sets the tutorial event, reloads the environment and opens VoidHud with
                // this HUD's type name as its Screen; a win goes to rewards.
                if(!Singleton<CombatInfo>.Instance.JustWon)
                {
                    //cannot start spar until cinematic ends
                    Singleton<MMAFAnalytics>.Instance.Tutorial("fight3Complete:False", false);
                    CanvasSingleton<Dialogger>.Instance.Loading(true, () =>
                    {
                        Singleton<CombatInfo>.Instance.Clear();
                        Singleton<CombatInfo>.Instance.StartStoryGame(Singleton<CombatInfo>.Instance.CurrentNode);
                        PrefabSingleton<TutorialManager>.Instance.SetEventFromId("tue25");
                        MonoSingleton<SceneController>.Instance.Environment.Initialise(() => 
                        {
                            VoidHud.Screen = GetType().Name;
                            this.ToScreen<VoidHud>(false, TransitionDirection.Forward);
                        });
                    });                    
                }
                else
                {
                    this.ToScreen<RewardsHud>(false, TransitionDirection.Forward);
                }                
            }
            else
            {
                var match = Singleton<CombatInfo>.Instance.Match;

                // EvE and Spectate count as coop here.
                var coop = match.Type == MatchType.EvE || match.Type == MatchType.Spectate;

                // Coop/Spectate matches outside the story never have a reward screen.
                if ((coop || quit) && !Singleton<CombatInfo>.Instance.InStory) // Gym
                {
                    // Outside the story, coop matches and quits send PvP points, with the quit
                    // flag, and return to the gym; for example, quitting a non-story quick fight
                    // ends here.
                    match.AttemptSendPvpPoints(quit);
                    ToEnvironment("GymEnvironment", TransitionDirection.Forward, () => this.ToScreen<GymHud>(true, TransitionDirection.Forward));
                }
                else if (Singleton<CombatInfo>.Instance.InStory && quit) // Story
                {
                    // Clears the close-dialog-on-load flag before loading the void environment and
                    // opening StoryHud for a story quit.
                    MonoSingleton<SceneController>.Instance.CloseDialogOnLoad = false;

                    ToEnvironment("VoidEnvironment", TransitionDirection.Forward, () => this.ToScreen<StoryHud>(false, TransitionDirection.Forward));
                }
                else
                {
                     // Every remaining case goes to rewards, such as a finished non-coop fight
                     // outside the story, or a finished story fight after the tutorial.
                     this.ToScreen<RewardsHud>(false, TransitionDirection.Forward);
                }
            }
        }
    }
}

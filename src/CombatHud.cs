/*
 * Runs the combat screen HUD between the fight logic and the child widgets. Awake caches child
 * components and subscribes to every skill slot's events. Start hides nearly everything and plays
 * the enter transition. Initialise, called per match, feeds the profiles, lock button, round timer
 * and ExchangeManager handlers, and sets up objectives and onboarding counts. The fight logic then
 * drives the HUD through the Update, Toggle and exchange methods. Player input comes back out
 * through the SkillSelected, PausePressed, LockPressed and QuitPressed events. Leaving combat runs
 * CleanupCombat and then routes to a scene chosen by training, story, match type and whether the
 * player quit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CombatHud : HudController
{
    // Events
    public event Action<CombatSkillItem> SkillSelected = delegate { };
    /// <summary>
    /// Each event starts with an empty delegate, so handlers such as OnBtnPause can invoke it
    /// directly, with no null check, even when nothing has subscribed.
    /// </summary>
    public event Action PausePressed = delegate { };
    public event Action LockPressed = delegate { };
    public event Action QuitPressed = delegate { };

    // Properties
    protected override bool GlutenIntolerant { get { return true; } }
    /// <summary>
    /// These are filled once in Awake from child components and are read-only from outside, so
    /// other combat code can drive the effects, the damage overlay and the sponsor ad directly.
    /// </summary>
    public CombatHudEffects Fx { get; private set; }
    public DamageOverlay Bleed { get; private set; }
    public CombatAd SponsorAd { get; private set; }

    //Private
    private ExchangeManager m_Exchange;
    private ObjectiveDisplay m_ObjectiveDisplay;
    private InbetweenRounds m_InbetweenRounds;
    /// <summary>
    /// The panel found at RightPanel is always the opponent's and the one at LeftPanel the
    /// player's; UpdateRightSkills, UpdateLeftSkills and TogglePanels all follow that mapping.
    /// </summary>
    private FighterPanel m_OpponentPanel;
    private FighterPanel m_PlayerPanel;
    private RectTransform m_BtnScreenshot;
    private CombatLockButton m_LockButton;
    private CombatTimer m_Timer;
    private GameObject m_LockArea;

    // Utilities
    public CombatStatusPanel OpponentProfile { get { return this.m_OpponentPanel.Profile; } }
    public CombatStatusPanel PlayerProfile { get { return this.m_PlayerPanel.Profile; } }
    /// <summary>
    /// Reads ExchangeManager.Complete directly, so it reflects the exchange component's own state
    /// rather than anything tracked here.
    /// </summary>
    public bool CanPerformExchange { get { return this.m_Exchange.Complete; } }

    protected override void Awake()
    {
        // base.Awake runs first; m_Transform, used below for the path lookups, is not assigned in
        // this class.
        base.Awake();

        this.Bleed = this.GetComponentInChildren<DamageOverlay>();
        this.SponsorAd = this.GetComponentInChildren<CombatAd>();
        this.m_Exchange = this.GetComponent<ExchangeManager>();
        this.m_ObjectiveDisplay = this.GetComponentInChildren<ObjectiveDisplay>();
        this.m_InbetweenRounds = this.GetComponentInChildren<InbetweenRounds>();
        this.m_BtnScreenshot = this.m_Transform.FindRect("BtnScreenshot");
        this.m_LockButton = this.GetComponentInChildren<CombatLockButton>();
        this.m_Timer = this.GetComponentInChildren<CombatTimer>();
        this.m_OpponentPanel = this.m_Transform.FindComponent<FighterPanel>("RightPanel");
        this.m_PlayerPanel = this.m_Transform.FindComponent<FighterPanel>("LeftPanel");
        // Only the player's slots raise SkillSelected; selections on opponent slots are not
        // forwarded.
        this.m_PlayerPanel.SkillSlots.ForEach(s => { s.Selected += this.OnSkillSelected; });
        this.Fx = this.GetComponentInChildren<CombatHudEffects>();

        #region Event Registration
        // Hold and release are wired on both panels' slots, so holding any card, including the
        // opponent's, expands card details.
        List<CombatSkillItem> mySKills = this.GetAllSkillItems();
        mySKills.ForEach(s => { s.HeldDown += this.OnSkillHeld; });
        mySKills.ForEach(s => { s.HeldUp += this.OnSkillUp; });
        #endregion
    }

    protected override void Start()
    {
        // Input is enabled, then each widget is hidden or reset before ToggleAll(false) hides
        // bleed, lock, timer and profile panels together, so the enter transition plays over a
        // mostly empty HUD.
        MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
        this.ToggleBtnScreenshot(false);
        this.m_LockButton.ToggleIcon(false);
        this.m_LockButton.Toggle(false);
        this.ToggleObjectives(false);
        this.ToggleInfinity(false);
        // Skills move offscreen instantly with inactive false, unlike PauseHud, which passes true.
        this.HideSkills(true, false);
        this.ToggleBtnSettings(false);
        this.ToggleAll(false);

        this.m_Animation.Play(TransitionType.Enter);
    }

    /// <summary>
    /// impactHandler and koAttempt are added with +=, so each call adds another subscription;
    /// calling Initialise twice on one HUD would run each handler twice per event.
    /// </summary>
    public void Initialise(Match match, float turnTime, Action<CruncherResult> impactHandler, 
        Action<bool, CruncherResult, Action> koAttempt)
    {
        this.m_OpponentPanel.Profile.Initialise(match.Opponent);
        this.m_PlayerPanel.Profile.Initialise(match.Player);
        this.m_LockButton.SetMaxTurnTime(turnTime);
        this.ToggleBtnScreenshot(true);
        this.m_Timer.Initialise(match.TurnsPerRound, turnTime);
        this.m_Exchange.Impact += impactHandler;
        this.m_Exchange.KOAttempt += koAttempt;

        // Training is checked before story, so a training session shows TrainingObjective entries
        // even if CombatInfo also reports InStory; in other modes the objectives stay hidden from
        // Start.
        if(Singleton<TrainingInfo>.Instance.InTraining)
        {
            GameState.User.Tutorial.RemoveOnboardingIds(TutorialArea.SessionSelect);
            GameState.User.Tutorial.IncreaseOnboardingCount(TutorialArea.SessionSelect);
            this.m_ObjectiveDisplay.Initialise<TrainingObjective>(Singleton<TrainingInfo>.Instance.Session.Objectives);
            this.ToggleObjectives(true);
        }
        else if(Singleton<CombatInfo>.Instance.InStory)
        {
            this.m_ObjectiveDisplay.Initialise<SparringObjective>(Singleton<CombatInfo>.Instance.CurrentNode.Objectives);
            this.ToggleObjectives(true);
        }

        // The location comes from CombatInfo's current match, not from the match argument; only
        // Tournament and Quick update onboarding here.
        GameLocation location = Singleton<CombatInfo>.Instance.Match.Location;
        if(location == GameLocation.Tournament)
        {
            GameState.User.Tutorial.RemoveOnboardingIds(TutorialArea.TournamentFight);
            GameState.User.Tutorial.IncreaseOnboardingCount(TutorialArea.TournamentFight);
        }
        else if(location == GameLocation.Quick)
        {
            GameState.User.Tutorial.RemoveOnboardingIds(TutorialArea.QuickFight);
            GameState.User.Tutorial.IncreaseOnboardingCount(TutorialArea.QuickFight);
        }
    }

    #region General Management
    public void ToggleBtnScreenshot(bool state)
    {
        this.m_BtnScreenshot.SetActive(state);
    }

    public void ToggleInfinity(bool state)
    {
        this.m_Timer.ToggleInfinity(state);
    }

    /// <summary>
    /// The callback runs straight after the state update, with nothing in between.
    /// </summary>
    public void ShowCoinStatus(Category playerState, Action callback)
    {
        this.UpdatePlayerState(playerState);
        callback.AttemptInvoke();
    }

    public void UpdatePlayerState(Category playerState)
    {
        // The opponent panel always gets the opposite category to the player's, and the lock
        // button follows the player.
        this.m_OpponentPanel.SetState(playerState.Opposite());
        this.m_PlayerPanel.SetState(playerState);
        this.m_LockButton.SetState(playerState);
    }

	public void UpdatePanelEffects(ResultEffects player, ResultEffects opponent)
	{
		this.OpponentProfile.UpdateEffects(opponent);
		this.PlayerProfile.UpdateEffects(player);
	}
    #endregion

    #region Skill Setting And Management
    public List<CombatSkillItem> GetOpponentSkills()
    {
        return this.m_OpponentPanel.SkillSlots;
    }

    public List<CombatSkillItem> GetPlayerSkills()
    {
        return this.m_PlayerPanel.SkillSlots;
    }

    public List<CombatSkillItem> GetSkills(bool isPlayer)
    { 
		if(isPlayer)
		{
			return GetPlayerSkills();
		}
		else
		{
			return GetOpponentSkills();
		}
    }

    public List<CombatSkillItem> GetAllSkillItems()
    {
        List<List<CombatSkillItem>> all = new List<List<CombatSkillItem>>();
        all.Add(this.m_OpponentPanel.SkillSlots);
        all.Add(this.m_PlayerPanel.SkillSlots);
        // Opponent slots come first, then player slots; for example, with four slots each, items 0
        // to 3 are the opponent's and 4 to 7 the player's.
        return all.Flatten<CombatSkillItem>();
    }
    #endregion
    #region Timer Management (Does Not Use Match Duration)
    public void UpdateTimers(float turnTime, float roundTimeElapsed, int roundCount)
    {
        // The round timer is skipped while inactive in the hierarchy, but the lock button's turn
        // time is updated on every call.
        if(this.m_Timer.gameObject.activeInHierarchy) this.m_Timer.UpdateTimer(roundTimeElapsed, roundCount);
        this.m_LockButton.UpdateTimer(turnTime);
    }

    public void UpdateTimerBars(float left, float right)
    {
        this.m_LockButton.UpdateBars(left, right);
    }
    #endregion
    #region Skill Management
    public void HideSkills(bool instant, bool inactive)
    {
        this.m_OpponentPanel.MoveSkillsOffscreen(instant, inactive);
        this.m_PlayerPanel.MoveSkillsOffscreen(instant, inactive);
    }

    public void ShowSkills()
    {
        this.m_OpponentPanel.MoveSkillsToStart();
        this.m_PlayerPanel.MoveSkillsToStart();
    }

    public void InitialiseSkills(List<Skill> player, List<Skill> opponent, List<Skill> playerFeint, 
        List<Skill> opponentFient, Action callback)
    {
        // The count of 2 matches the two panels, and each is given task.Increment as its
        // completion, so the callback is tied to both panels finishing their setup.
        Task task = new Task(2, callback);
        this.m_OpponentPanel.InitialiseSkills(opponent, opponentFient, task.Increment);
        this.m_PlayerPanel.InitialiseSkills(player, playerFeint, task.Increment);
    }

    public void CheckSkillAvailability(TurnTracker player, TurnTracker opponent)
    {
        // The second argument is true only for the player panel.
        this.m_OpponentPanel.CheckSkillAvailability(opponent, false);
        this.m_PlayerPanel.CheckSkillAvailability(player, true);
    }

    public void UpdateInfoPanels(int playerHealth, TurnTracker playerTracker, int opponentHealth, 
        TurnTracker opponentTracker)
    {
        this.m_OpponentPanel.UpdateHud(opponentHealth, opponentTracker);
        this.m_PlayerPanel.UpdateHud(playerHealth, playerTracker);
    }

    public void UpdatePlayerPanel(int health, TurnTracker tracker)
    {
        this.m_PlayerPanel.UpdateHud(health, tracker);
    }

    public void HighlightOpponentSkill(int index, bool withfx = true)
    {
        this.m_OpponentPanel.HighlightSkill(index, withfx);
    }

    public void HighlightPlayerSkill(int index)
    {
        this.m_PlayerPanel.HighlightSkill(index, true);
    }
	
    public void UpdateSkills(CombatSkill player, CombatSkill opponent)
    {
        // Either side may be null, and that panel is then left unchanged.
        if(opponent != null)
        {
            this.m_OpponentPanel.UpdateSkillInfo(opponent);
        }

        if(player != null)
        {
            this.m_PlayerPanel.UpdateSkillInfo(player);
        }
    }

    public Skill UpdateRightSkills(string id, bool active, int count)
    {
        // This is a linear search over the opponent slots by move id, and only the first match is
        // changed. Skill is a reference here, so setting SecondaryUsed, EffectActive and
        // EffectCount changes the slot's own skill, which is also returned. If no slot matches,
        // the method returns null.
        for (int i = 0; i < this.m_OpponentPanel.SkillSlots.Count; i++)
        {
            Skill move = this.m_OpponentPanel.SkillSlots[i].Skill;
            if (move.Move.Id == id)
            {
                move.SecondaryUsed = true;
                move.EffectActive = active;
                move.EffectCount = count;
                return move;
            }
        }

        return null;
    }

    public Skill UpdateLeftSkills(string id, bool active, int count)
    {
        // Same search and update as UpdateRightSkills, but over the player's left panel.
        for (int i = 0; i < this.m_PlayerPanel.SkillSlots.Count; i++)
        {
            Skill move = this.m_PlayerPanel.SkillSlots[i].Skill;
            if (move.Move.Id == id)
            {
                move.SecondaryUsed = true;
                move.EffectActive = active;
                move.EffectCount = count;
                return move;
            }
        }

        return null;
    }
    #endregion
    #region HealthBar Management
    public void BeginHealthDrains()
    {
        this.m_OpponentPanel.Profile.BeginHealthDrain();
        this.m_PlayerPanel.Profile.BeginHealthDrain();
    }
    #endregion
    #region Button / Panel Management
    public void ToggleAll(bool state)
    {
        // ToggleAll covers bleed, lock, timer and both profile panels, but not the skills,
        // objectives, or the screenshot and settings buttons.
        this.ToggleBleed(state);
        this.ToggleLock(state);
        this.ToggleTimer(state);
        this.TogglePanels(state, state);
    }

    public void ToggleBleed(bool state)
    {
        this.Bleed.SetActive(state);
    }

    public void ToggleLock(bool state)
    {
        this.m_LockButton.SetActive(state);
        this.m_LockButton.Toggle(state);
    }

    public void ToggleTimer(bool state)
    {
        // Affects both the lock button's timer display and the round timer object; while the round
        // timer is inactive, UpdateTimers skips it.
        this.m_LockButton.ToggleTimer(state);
        this.m_Timer.SetActive(state);
    }

    public void ToggleBtnSettings(bool state)
    {
        this.m_Timer.ToggleBtnPause(state);
    }

    public void TogglePause(bool state)
    {
        this.m_Timer.TogglePause(state);
    }

    public void ToggleObjectives(bool state)
    {
        this.m_ObjectiveDisplay.Toggle(state);
    }

    public void RefreshObjectives()
    {
        this.m_ObjectiveDisplay.Refresh();
    }
    #endregion
    #region Toggle Specifics
    public void ChangeTurnCount(int value)
    {
        this.m_Timer.SetTurnCount(value);
    }

	/// <summary>
	/// A null skill is ignored; the same holds for the three toggles below.
	/// </summary>
	public void ToggleSkillTarget(bool state, CombatSkillItem skill)
	{
		if(skill != null)
		{
			skill.ToggleTarget(state);
		}
	}

	public void ToggleSkillValue(bool state, CombatSkillItem skill)
	{
		if(skill != null)
		{
			skill.ToggleValue(state);
		}
	}

	public void ToggleSkillStamina(bool state, CombatSkillItem skill)
	{
		if(skill != null)
		{
			skill.ToggleStamina(state);
		}
	}

	public void ToggleSkillPerk(bool state, CombatSkillItem skill)
	{
		if(skill != null)
		{
			skill.TogglePerk(state);
		}
	}

    public void TogglePanels(bool left, bool right)
    {
        // Left means the player's profile and right the opponent's, and each side gets both
        // visibility and weakness display.
        this.PlayerProfile.SetActive(left);
        this.OpponentProfile.SetActive(right);

        this.PlayerProfile.ToggleWeakness(left);
        this.OpponentProfile.ToggleWeakness(right);
    }
    #endregion
    #region Exchange Management
    public void StartExchange(TurnTracker leftTracker, TurnTracker rightTracker, List<CruncherResult> 
        results, CagePosition bottomPos, CagePosition topPos)
    {
        // leftSkills gathers the opponent panel's cards for rightTracker's chosen skills, and
        // rightSkills gathers the player panel's cards for leftTracker's; the ExchangeManager
        // receives rightSkills first.
        List<GameObject> leftSkills = this.ResetSkills(this.m_OpponentPanel, rightTracker);
        List<GameObject> rightSkills = this.ResetSkills(this.m_PlayerPanel, leftTracker);
        // Each list ends with that side's profile object, which carries a CombatStatusPanel rather
        // than a CombatSkillItem; OffenceHolder damages the CombatStatusPanel of any target that
        // has no CombatSkillItem.
        leftSkills.Add(this.m_OpponentPanel.Profile.gameObject);
        rightSkills.Add(this.m_PlayerPanel.Profile.gameObject);

        // The coroutine runs on this HUD's MonoBehaviour, so it stops if this GameObject is
        // deactivated or destroyed.
        StartCoroutine(this.m_Exchange.StartExchange(rightSkills, leftSkills, results, bottomPos, topPos));
    }

    public void EndExchange()
    {
        this.m_OpponentPanel.ResetMoves();
        this.m_PlayerPanel.ResetMoves();
    }

    /// <summary>
    /// Each chosen skill's card is collapsed and put back in position before it goes to the
    /// exchange. GetSkillItem must find a card for every chosen skill, since the result is used
    /// without a null check. If ChosenSkills is empty, the list StartExchange receives ends up
    /// holding only the profile.
    /// </summary>
    private List<GameObject> ResetSkills(FighterPanel panel, TurnTracker tracker)
    {
        List<GameObject> skillsInPlay = new List<GameObject>();

        //  Reset the panel's chosen skills
        List<CombatSkill> moves = tracker.ChosenSkills;
        for (int i = 0; i < moves.Count; i++)
        {
            CombatSkillItem skill = panel.GetSkillItem(moves[i]);
            skill.HideDetailed();
            skill.ResetPosition(true);
            skillsInPlay.Add(skill.gameObject);
        }

        return skillsInPlay;
    }

    public void DisableHighlights()
    {
        this.m_OpponentPanel.DisableAllHighlights();
        this.m_PlayerPanel.DisableAllHighlights();
    }

    public void ToggleSkills(bool state)
    {
        this.m_OpponentPanel.ToggleSkills(state);
        this.m_PlayerPanel.ToggleSkills(state);
    }
    #endregion
    #region Icon Management
    public void DeactivateLockIcon()
    {
        this.m_LockButton.ToggleIcon(false);
    }
    #endregion
    #region Inbetween Rounds Management
    public void BeginIbr(FighterInfo coach, string advice, float duration, Action callback)
    {
        this.m_InbetweenRounds.Begin(coach, advice, duration, callback);
    }
    #endregion
    #region Transition Management
    private void CleanupCombat()
    {
        // Clears the server challenge, the camera disabler, the timer beep and the cage camera
        // before the HUD animates out; skills move offscreen instantly but stay active.
        MonoSingleton<Kimura>.Instance.ClearChallenge();
        MonoSingleton<CameraMan>.Instance.Disabler.Clear();
        PrefabSingleton<SFXManager>.Instance.StopTimerBeep();
		MonoSingleton<CameraMan>.Instance.CageCam.Stop();

        // Animate Blood/Panels/Skills/Objectives
        this.m_Animation.Play(TransitionType.Exit);
        this.m_PlayerPanel.MoveSkillsOffscreen(true, false);
        this.m_OpponentPanel.MoveSkillsOffscreen(true, false);
        this.ToggleObjectives(false);
    }

    public void LeaveCombat()
    {
        this.CleanupCombat();
        this.GoToNextScene(false);
    }

    public void FastQuit()
    {
        this.CleanupCombat();
        this.ToggleAll(false);
        // The status is set to InGym before routing, yet a story fight that is quit still routes
        // to StoryHud.
        GameState.User.SetStatus(PlayerStatus.InGym);
        this.GoToNextScene(true);
    }

    private void GoToNextScene(bool quit)
    {
        this.CleanupCombat();

        // Training is routed first: quitting clears the training info and opens SessionSelectHud,
        // while finishing opens RewardsHud. Both store "Combat" plus the session area as the last
        // path.
        if (Singleton<TrainingInfo>.Instance.InTraining)
        {
            SparringSession session = Singleton<TrainingInfo>.Instance.GetSessionAs<SparringSession>();
            MonoSingleton<SceneManager>.Instance.SetLastPath("Combat" + session.Area);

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
        else
        {
            Match match = Singleton<CombatInfo>.Instance.Match;
            // EvE and Spectate count as spectating. A spectated or quit fight outside story goes
            // to the gym, passing !quit as the last argument. Quitting in story goes to the void
            // environment and StoryHud. Everything else, including a spectated story fight that is
            // not quit, sets CombatOverviewHud as the last path and shows RewardsHud.
            bool spectate = match.Type == MatchType.EvE || match.Type == MatchType.Spectate;
            if((spectate || quit) && !Singleton<CombatInfo>.Instance.InStory)
            {
                this.ToEnvironment("GymEnvironment", TransitionDirection.Forward, () => {
                    this.ToScreen<GymHud>(true, TransitionDirection.Forward);
                }, !quit);
            }
            else if(Singleton<CombatInfo>.Instance.InStory && quit)
            {
                // CloseDialogOnLoad is cleared only on the story quit route.
                MonoSingleton<SceneManager>.Instance.CloseDialogOnLoad = false;
                this.ToEnvironment("VoidEnvironment", TransitionDirection.Forward, () => {
                    this.ToScreen<StoryHud>(true, TransitionDirection.Forward);
                }, !quit);
            }
            else
            {
                MonoSingleton<SceneManager>.Instance.SetLastPath<CombatOverviewHud>();
                this.ToScreen<RewardsHud>(true, TransitionDirection.Forward);
            }
        }
    }
    #endregion

    public void OnBothLocked(Action callback)
    {
        // If the lock button is hidden, the callback runs at once instead of being handed to it.
        if (this.m_LockButton.gameObject.activeInHierarchy)
        {
            this.m_LockButton.OnBothLocked(callback);
        }
        else
        {
            callback.AttemptInvoke();
        }
    }

    public void PauseHud()
    {
        Match match = Singleton<CombatInfo>.Instance.Match;
        // Skills are hidden instantly and made inactive only when the match is neither PvP nor
        // Spectate; OptionsClosed shows them again under the same condition.
        if (match.Type != MatchType.PvP && match.Type != MatchType.Spectate)
        {
            // Toggle Skills
            this.HideSkills(true, true);
        }

        PrefabSingleton<Audio>.Instance.PauseAll(false);
        // Time stops for every match type except PvP, where the fight keeps running while the
        // dialog is open.
        if(match.Type != MatchType.PvP)
        {
            Time.timeScale = 0.0f;
        }

        // Display Dialog
        CombatDirector director = Singleton<CombatInfo>.Instance.Director;
        SettingsDialog dialog = PrefabSingleton<Dialogger>.Instance.Pause();
        dialog.SetBtnSecondaryText("quit-secondary");
        dialog.SetBtnPrimaryText("quit-primary");
        dialog.SetTitle(director.QuitTitle, null);
        dialog.SetText(director.QuitBody);
        // The primary button quits and the close button resumes; both go through OptionsClosed,
        // which restores time and audio.
        dialog.BtnPrimary += delegate { this.OptionsClosed(true); };
        dialog.BtnClose += delegate { this.OptionsClosed(false); };
        // With timeScale at 0, an Animator on scaled time would freeze, so the dialog animates on
        // unscaled time.
        dialog.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;

        if (match.Type == MatchType.PvP)
        {
            dialog.EnablePvpInfo();
        }
    }

    #region Event Handlers
    public void OnBtnScreenshot(Interaction eventData)
    {
        // The pressed button is hidden so it does not appear in the capture, and it is shown again
        // in the capture's completion callback.
        eventData.Transform.SetActive(false);

        PrefabSingleton<Screenshotter>.Instance.CaptureSavedScreenshot(delegate
        {
            eventData.Transform.SetActive(true);
        });
    }

    public void OnBtnPause(Interaction eventData)
    {
        this.PausePressed();
    }

    public void OnBtnLock(Interaction eventData)
    {
        // The lock button is toggled off before LockPressed is raised.
        this.m_LockButton.Toggle(false);
        this.LockPressed();
    }

    private void OnSkillSelected(CombatSkillItem item)
    {
        this.SkillSelected(item);
    }

    private void OnSkillHeld(CombatSkillItem item)
    {
        List<CombatSkillItem> mySkills = this.GetAllSkillItems();
		// Only cards with a secondary or a weakness are kept, then the held card is added back if
		// it was removed, so a plain card still shows its own details. For example, holding a card
		// with neither expands it along with every perk or weakness card on both panels.
		mySkills.RemoveAll(s => !s.Skill.HasSecondary() && !s.Skill.HasWeakness());
        if(!mySkills.Contains(item)) mySkills.Add(item);

        mySkills.ForEach(s => { s.ShowDetailed(); });
    }

    private void OnSkillUp(CombatSkillItem item)
    {
        List<CombatSkillItem> mySkills = this.GetAllSkillItems();
        // Release collapses every card on both panels, not just the ones that were expanded.
        mySkills.ForEach(s => { s.HideDetailed(); });
    }
    #endregion

    protected override void HandleServerMessage()
    {
        Match match = Singleton<CombatInfo>.Instance.Match;
        // Only PvP matches with an active challenge session are checked for the opponent quitting.
        if (match != null && match.Type == MatchType.PvP)
        {
            Session session = MonoSingleton<Kimura>.Instance.Challenge;
            if (session != null)
            {
                if (MonoSingleton<Kimura>.Instance.MessageStack.Count > 0)
                {
                    // Challenge-type messages are cast to ChallengeMessage, any that fail the cast
                    // are dropped, and the rest are narrowed to Quit messages.
                    List<ServerMessage> messages = MonoSingleton<Kimura>.Instance.MessageStack.FindAll(m => m.Type == ServerMessage.State.Challenge);
                    List<ChallengeMessage> challenges = messages.Extract<ServerMessage, ChallengeMessage>(m => m as ChallengeMessage);
                    challenges.RemoveAll(a => a == null);
                    if (challenges.Count > 0)
                    {
                        List<ChallengeMessage> quit = challenges.FindAll(c => c.MessageState == ChallengeState.Quit);
                        if (quit.Count > 0)
                        {
                            // Check if it's for this session
                            ChallengeMessage challenge = quit.Find(q => q.SessionId == session.SessionId);
                            // Only the first quit message for this session is handled per call,
                            // and quit messages for other sessions stay on the stack. The player
                            // is set as winner and the session is set to Quit before MatchOver is
                            // called.
                            if (challenge != null)
                            {
                                // Hide the skills
                                this.HideSkills(true, false);

                                // Get rid of the message
                                MonoSingleton<Kimura>.Instance.MessageStack.Remove(challenge);

                                // Set the user as the winner
                                match.SetResult(match.Player, WinType.Any);

                                // End the match as planned
                                GameObject manager = GameObject.Find("CombatManager");

                                // Set the challenge state to quit
                                session.SetState(ChallengeState.Quit);
                                manager.GetComponent<CombatManager>().MatchOver();
                            }
                        }
                    }
                }
            }
        }
    }

    private void OptionsClosed(bool quit)
    {
        // Time and audio are restored for either button; timeScale goes back to 1 even for PvP,
        // where PauseHud never changed it.
        Time.timeScale = 1.0f;
        PrefabSingleton<Audio>.Instance.PauseAll(true);

        if (quit) // Return to the Gym
        {
            // Quitting destroys the dialog rather than closing it, then raises QuitPressed.
            PrefabSingleton<Dialogger>.Instance.DestroyDialog();
            this.QuitPressed();
        }
        else // Close Options Panel
        {
            PrefabSingleton<Dialogger>.Instance.CloseDialog();

            Match match = Singleton<CombatInfo>.Instance.Match;
            if (match.Type != MatchType.PvP && match.Type != MatchType.Spectate)
            {
                this.ShowSkills();
            }
        }
    }
}

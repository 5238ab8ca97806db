/*
 * Runs a turn-based fight between a left (player) fighter and a right (opponent) fighter, driven
 * by a per-turn countdown and by HUD events for skill picks, locks, pause and quit. StartRound
 * resets the fighters and flips a coin for roles, then StartTurn grants stamina and builds a fresh
 * TurnTracker for each side. When the timer expires or both sides lock, OnTurnComplete writes
 * stamina back and starts GetResults, which runs both trackers through Cruncher, plays the
 * exchange on the HUD, and then swaps roles for the next turn, ends the round or ends the match.
 * m_RightAi is never assigned in this class, so a subclass must set it before StartRound runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatManager : MonoBehaviour {
	/// <summary>
	/// Seconds per turn; also the full value of a locked side's timer bar and the unit that turns
	/// TurnCount into match time in GetTime.
	/// </summary>
	public const float TurnTime = 20.0f;
	/// <summary>
	/// On the first turn of the match, when MatchInfo gives no start stamina, the attacker gets
	/// this amount and the defender gets DefenseStamina, which is larger.
	/// </summary>
	private const int OffenseStamina = 5;
	private const int DefenseStamina = 7;

	[SerializeField] private AudioClip m_Clacker;
	[SerializeField] private AudioClip m_Horn;

	/// <summary>
	/// Rebuilt in every StartTurn from the fighter's stamina and role; they collect the picks of
	/// one turn until OnTurnComplete writes their remaining stamina back to the fighters.
	/// </summary>
	protected TurnTracker m_RightTurn;
	protected TurnTracker m_LeftTurn;

	protected CombatAi m_RightAi;
	protected CombatAi m_LeftAi;

	/// <summary>
	/// Created in Start and calls OnTurnComplete when TurnTime runs out; it is still null while
	/// Initialise runs, because Start comes later.
	/// </summary>
	protected Timer m_TurnTimer;

	//Other objects
	protected MatchInfo m_Info;
	protected Match m_Match;

	protected CombatDirector m_Director;
	protected CombatHud m_Hud;

	/// <summary>
	/// Both IBR flags must be true for CheckIbrLocks to start the between-rounds sequence;
	/// StartTurn clears them.
	/// </summary>
	protected bool m_RightIBRLock;
	protected bool m_LeftIBRLock;
	/// <summary>
	/// Set when a side commits its picks; CheckLocks ends the turn only when both are true, and a
	/// locked side's timer bar is drawn full.
	/// </summary>
	protected bool m_RightLock;
	protected bool m_LeftLock;

	protected CombatFighterManager m_Controller;

	/// <summary>
	/// The main camera object; it is shaken on counter damage, and its ObjectShake is reset at each
	/// StartTurn.
	/// </summary>
	protected GameObject m_ShakeObject;

	public CombatAi ComputerAI {
		get { return m_RightAi; }
	}

	protected virtual void Awake(){
		m_ShakeObject = MonoSingleton<CameraMan>.Instance.MainCam.gameObject;
		// The CombatHud must be a child of this object's parent, and Awake has to run before
		// Initialise, which uses m_Hud.
		m_Hud = transform.parent.GetComponentInChildren<CombatHud>();
	}

	protected virtual void Start() {				
		PrefabSingleton<CommentaryManager>.Instance.Clear();

		m_TurnTimer = new Timer(TurnTime, OnTurnComplete);
	}
		
	protected virtual void Update() {
		// The player can press lock only while the turn timer runs and the player has not locked
		// yet.
		m_Hud.ToggleBtnSettings(!m_LeftLock && m_TurnTimer.IsEnabled);

		m_TurnTimer.Update(Time.deltaTime);
		// Match time needs a round to exist, so the HUD timers are skipped before the first
		// NextRound.
		if(m_Match.Rounds.Count > 0) {
			Tuple<float, float> time = GetTime();
			m_Hud.UpdateTimers(time.A, time.B, m_Match.Rounds.Count);
		}

		// Elapsed time in this turn, e.g. 20 s turn with 5 s left gives 15; a locked side shows 20
		// instead, a full bar.
		float time1 = TurnTime - m_TurnTimer.GetTimeLeft();

		float rTime = m_RightLock ? TurnTime : time1;
		float lTime = m_LeftLock ? TurnTime : time1;

		m_Hud.UpdateTimerBars(lTime, rTime);

	}

	/// <summary>
	/// Returns (seconds left in the turn, seconds of match time). E.g. TurnCount 3 with 8 s
	/// elapsed: 3*20 = 60, less 20 because the turn is running, plus 8 = 48. With 0 s elapsed no
	/// turn is subtracted, giving 60.
	/// </summary>
	private Tuple<float, float> GetTime() {
		float remainingTurnTime = m_TurnTimer.GetTimeLeft();
		float currentTurnTime = TurnTime - remainingTurnTime;

		float timeOfLastTurn = m_Match.TurnCount * TurnTime;
		if(currentTurnTime > 0.0f) {
			timeOfLastTurn -= TurnTime;
		}

		float matchTime = timeOfLastTurn + currentTurnTime;
		return Tuple.Create(remainingTurnTime, matchTime);
	}

	/// <summary>
	/// Reads the shared match state from CombatInfo, builds the player's AI and subscribes to HUD
	/// events, but starts no round; MoveImpact and KOAttempt are handed to the HUD as callbacks.
	/// </summary>
	public virtual void Initialise(CombatFighterManager controller) {
		m_Director = Singleton<CombatInfo>.Instance.Director;

		m_Controller = controller;
		enabled = true;
		m_Director.ToggleDisableableObjects(false);
		m_Match = Singleton<CombatInfo>.Instance.Match;
		m_Info = Singleton<CombatInfo>.Instance.Info;

		m_LeftAi = new CombatAi();
		m_LeftAi.Initialise(m_Match.Player);

		m_Hud.ToggleBleed(true);
		m_Hud.TogglePanels(true, true);
		m_Hud.Initialise(m_Match, TurnTime, MoveImpact, KOAttempt);

		m_Hud.ToggleInfinity(m_Info.IsInfiniteTurns);
		m_Hud.SkillSelected += OnSkillSelected;
		m_Hud.PausePressed += OnPausePressed;
		m_Hud.LockPressed += OnLockPressed;
		m_Hud.QuitPressed += OnSkipPressed;
		m_Hud.HideSkills(true, false);
		UpdateEffects();
	}

	/// <summary>
	/// Fighters are reset to their AI positions and the objects are disabled before NextRound; the
	/// coin flip then sets roles, and the HUD calls StartTurn after showing the result.
	/// </summary>
	protected virtual void StartRound() {
		m_LeftAi.ClearUsedSkills();
		m_RightAi.ClearUsedSkills();

		m_Director.ToggleDisableableObjects(false);
		PrefabSingleton<MusicMan>.Instance.StopAllMusic();
		m_Hud.ToggleSkills(false);
		m_Hud.ToggleObjectives(true);
		m_Match.ClearFighterEffects();

		m_Controller.Opponent.ResetFighter(m_RightAi.Position);
		m_Controller.Player.ResetFighter(m_LeftAi.Position);
		m_Controller.ResetPosition();

		m_Match.NextRound();
		m_Director.RoundStartAmbiance();
		FlipCoin(StartTurn);
	}

	protected virtual void FlipCoin(System.Action callback = null) {
		// If CoinStatus is none of these three values, roles stay as set before, and the HUD still
		// shows the left state.
		if(m_Info.CoinStatus == CoinStatus.Random) {
			if(Utilities.GetRandomBool()) {
				LeftAttack();
			}else {
				RightAttack();
			}
		}else if(m_Info.CoinStatus == CoinStatus.Player) {
			LeftAttack();
		}else if(m_Info.CoinStatus == CoinStatus.Opponent) {
			RightAttack();
		}

		m_Hud.ShowCoinStatus(m_LeftAi.State, callback);
	}
		
	protected virtual void FlipTurns() {
		// Any left state other than Offence makes the left side attack next, so the roles always
		// alternate.
		if(m_LeftAi.State == Category.Offence) {
			RightAttack();
		}else {
			LeftAttack();
		}

		m_Hud.UpdatePlayerState(m_LeftAi.State);
	}

	//Turn functions		
	protected virtual void StartTurn() {		
		m_Hud.ToggleBleed(true);
		m_Hud.TogglePanels(true, true);

		// Lock flags are cleared first so that neither side starts the new turn already committed.
		m_RightLock = false;
		m_LeftLock = false;

		m_RightIBRLock = false;
		m_LeftIBRLock = false;

		//------------------------------------------
		//Increment Turn Counter
		m_Match.TurnCount++;
		// TurnCount is increased before UpdateStamina, so the first turn of the match reads as
		// TurnCount 1 there.
		m_Match.ClearStaminaEffects();
		m_Hud.ChangeTurnCount(m_Match.TurnCount);

		if(m_Match.RoundOver) {
			PrefabSingleton<SFXManager>.Instance.Clacker();
		}
		//------------------------------------------
		//Set Stamina Count
		UpdateStamina();
		//---------------------------------------
		//Set Turn Trackers
		m_LeftTurn = new TurnTracker(m_Match.Player.Stamina, m_LeftAi.State);
		// Trackers are built after UpdateStamina so that each starts with the stamina just
		// regained and the role from the coin flip or FlipTurns.
		m_RightTurn = new TurnTracker(m_Match.Opponent.Stamina, m_RightAi.State);

		UpdateHudStats();
		//---------------------------------------
		// Reset camera shake when you start the turn.
		ObjectShake cameraShake = m_ShakeObject.GetComponent<ObjectShake>();
		if(cameraShake != null) {
			cameraShake.ResetPos();
		}
		//---------------------------------------
		//Get Commentary
		m_Director.Commentary(CommType.StartTurn, m_Match);
	}

	/// <summary>
	/// Reached from timer expiry or from the HUD after both sides lock; the timer is switched off
	/// so it cannot call this again.
	/// </summary>
	protected virtual void OnTurnComplete() {
		m_Match.ClearFighterEffects();
		PrefabSingleton<SFXManager>.Instance.StopTimerBeep();
		m_TurnTimer.Toggle(false);
		m_Hud.ToggleTimer(false);
		m_Hud.ToggleLock(false);
		m_Hud.ToggleSkills(false);

		//Update fighter's stamina
		m_Match.Player.SetStamina(m_LeftTurn.RemainingStamina);
		// Stamina is copied from the trackers before BurnStamina clears them.
		m_Match.Opponent.SetStamina(m_RightTurn.RemainingStamina);

		//Clear turn trackers
		m_LeftTurn.BurnStamina();
		m_RightTurn.BurnStamina();

		UpdateHudStats();

		StartCoroutine(GetResults());
	}

    /// <summary>
    /// Sequence of each turn's resolution: Cruncher gets both trackers and current effects; two
    /// one-second pauses show first the picks, then the ordered picks; then the results are
    /// recorded, applied, filtered and played out.
    /// </summary>
    protected virtual IEnumerator GetResults() {
        Cruncher.Initialise(m_LeftTurn, m_RightTurn, m_Match.Player.ActiveEffects, m_Match.Opponent.ActiveEffects);

		//---------------------------------------
		//Update panel to show result stamina
		m_Hud.HideSkills(false, true);
		m_Hud.DisableHighlights();

		yield return new WaitForSeconds(1.0f);
		m_Hud.DisableHighlights();

		PreUpdatePanels();

		yield return new WaitForSeconds(1.0f);
		m_Hud.DisableHighlights();

		//---------------------------------------
		List<CruncherResult> unfiltered = Cruncher.GetResults();

		// Recorded before filtering, because RemoveVoidResults removes entries from the same list
		// it returns.
		m_Match.Stamp.CurrentRound.AddNewTurn(unfiltered.Clone());
		for(int i = 0; i < unfiltered.Count; i++) {
			// Results with an offence are not applied here; MoveImpact was also handed to the HUD
			// in Initialise.
			ApplyResult(unfiltered[i]);
		}

		List<CruncherResult> result = RemoveVoidResults(unfiltered);

		m_Hud.StartExchange(m_LeftTurn, m_RightTurn, result, m_LeftAi.Position, m_RightAi.Position);
		// Polled once per frame until the HUD reports the exchange is finished.
		while(!m_Hud.CanPerformExchange) {
			yield return null;
		}
		m_Hud.EndExchange();

		// Submission, then knockout, then technical knockout are checked before MatchOver and
		// RoundOver are read below.
		m_Match.CheckForSubmission();
		m_Match.CheckForKnockout();
		m_Match.CheckForTechnicalKnockout();

		int turnDamage = 0;
		for(int i = 0; i < result.Count; i++) {
			turnDamage += result[i].BottomDamage;
			turnDamage += result[i].TopDamage;
		}
		if(!m_Match.MatchOver) {
			if(!m_Match.RoundOver) {
				FlipTurns();
				EndTurn();
			}else {	//Handle endround
				StartCoroutine(EndRound());
			}
		}else {
			EndMatch();
		}
	}

	/// <summary>
	/// Removes, in place, each result whose attacking side has no skill: BottomSkill when the left
	/// side attacks, TopSkill otherwise. i is decremented after a removal so that the element
	/// shifted into slot i is checked too; e.g. with [void, b], b moves to 0 and is checked next.
	/// </summary>
	private List<CruncherResult> RemoveVoidResults(List<CruncherResult> result) {
		for(int i = 0; i < result.Count; i++) {
			if(result[i].LeftOffence) {
				if(result[i].BottomSkill == null) {
					result.RemoveAt(i);
					i--;
				}
			}else {
				if(result[i].TopSkill == null) {
					result.RemoveAt(i);
					i--;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Bottom-ordered picks fill the player's slot and top-ordered picks fill the opponent's slot,
	/// the second argument.
	/// </summary>
	private void PreUpdatePanels() {
		List<SortedSkill> skills = Cruncher._Holder.BottomOrdered;
		for(int i = 0; i < skills.Count; i++) {
			m_Hud.UpdateSkills(skills[i].Item);
		}
		skills = Cruncher._Holder.TopOrdered;
		for(int i = 0; i < skills.Count; i++) {
			m_Hud.UpdateSkills(null, skills[i].Item);
		}
	}

	private void ApplyResult(CruncherResult result) {
		if(result.Offense() == null) {
			MoveImpact(result);
		}
	}
		
	/// <summary>
	/// HUD callback after a KO or submission minigame. For a knockout the camera path is prefix +
	/// KO-Kill or KO-Escape + side, e.g. a successful attempt by the right attacker gives prefix +
	/// KO-Escape-Left; sparring outside a gatekeeper session always uses KO-Kill. The callback
	/// waits for KOOver on a knockout but runs at once on a submission.
	/// </summary>
	private void KOAttempt(bool success, CruncherResult result, System.Action callback) {
		ApplyMinigameResult(success, result);
		m_Director.Commentary(CommType.MinigameEnd, result);
		PrefabSingleton<EffectManager>.Instance.StopSubmission();
		if(result.Offense().HasSecondary(SecondaryType.Knockout)) {
			var sparring = Singleton<TrainingInfo>.Instance.IsSparring && !Singleton<TrainingInfo>.Instance.Session.IsGatekeeper;

			string pathPrefix = Singleton<CombatInfo>.Instance.Director.KOPathPrefix;
			string direction = result.LeftOffence ? "-Right" : "-Left";
			string path = !success ? "KO-Kill" : "KO-Escape";

			if(sparring) {
				path = "KO-Kill";
			}

			MonoSingleton<CameraMan>.Instance.PlayPath(pathPrefix + path + direction, completeAction: () => {
				MonoSingleton<CameraMan>.Instance.CageCam.ToggleComplete(true);
			});

			m_Controller.KOOver(success, result.LeftOffence, sparring, () => {
				callback.AttemptInvoke();
			});

		}else if(result.Offense().HasSecondary(SecondaryType.Submission)) {
			callback.AttemptInvoke();
			MonoSingleton<CameraMan>.Instance.CageCam.ToggleComplete(true);
		}
	}

	/// <summary>
	/// Acts only on failure, and only if the defender's effects flag KOSuccess; the KO is applied
	/// both to the fighter's live effects and to the result, so later reads of the result agree.
	/// </summary>
	private void ApplyMinigameResult(bool success, CruncherResult result) {
		if(success) {
			return;
		}

		bool isPlayer = result.LeftOffence;
		if(isPlayer) {
			if(result.BottomSkill != null && result.OpponentEffects.KOSuccess) {
				m_Match.Opponent.ActiveEffects.ApplyKO(result.BottomSkill.Skill);
				result.OpponentEffects.ApplyKO(result.BottomSkill.Skill);
			}
		}else {
			if(result.TopSkill != null && result.PlayerEffects.KOSuccess) {
				m_Match.Player.ActiveEffects.ApplyKO(result.TopSkill.Skill);
				result.PlayerEffects.ApplyKO(result.TopSkill.Skill);
			}
		}
	}

	//Handling Damage/Stamina Loss
	protected virtual void MoveImpact(CruncherResult result) {
		m_Match.Player.ActiveEffects.Combine(result.PlayerEffects);
		m_Match.Opponent.ActiveEffects.Combine(result.OpponentEffects);
		UpdateEffects();
		
		if(result.LeftOffence) {
			if(result.PlayerEffects.Counter > 0) {
				m_Hud.PlayerProfile.DealDamage(result.PlayerEffects.Counter);
				m_ShakeObject.Shake();
			}
		}else {
			if(result.OpponentEffects.Counter > 0) {
				m_Hud.OpponentProfile.DealDamage(result.OpponentEffects.Counter);
				m_ShakeObject.Shake();
			}
		}

		m_Director.DamageAmbiance(result.GetDefenseDamage());

		float damagePercentage = 0.0f;
		damagePercentage = 1.0f - (float)m_Match.Player.Health / (float)m_Match.Player.MaxHealth;
		m_Hud.Bleed.UpdateOverlay(damagePercentage);
		
		if(result.PlayerEffects.Position != CagePosition.None) {
			m_LeftAi.SetPosition(result.PlayerEffects.Position);
		}
		if(result.OpponentEffects.Position != CagePosition.None) {
			m_RightAi.SetPosition(result.OpponentEffects.Position);
		}
	}
	//------------------------------------------------------------------------------//		
	protected virtual void EndTurn() {
		m_Director.Commentary(CommType.EndTurn, m_Match);
		m_Hud.RefreshObjectives();
		m_Hud.ToggleSkills(false);

		// The timer is reset here, and StartTurn follows half a second later.
		m_TurnTimer.Reset();
		UpdateHudStats();

		m_Hud.BeginHealthDrains();
		m_Hud.DeactivateLockIcon();
		this.WaitFor(0.5f, StartTurn);
	}

	protected virtual void UpdateStamina() {
		int rightStamina = 0;
		int leftStamina = 0;

		// Only the first turn of the first round takes its stamina from MatchInfo: both zero uses
		// the role defaults, both positive uses them as given, and a mix logs an error and gives
		// each side OffenseStamina.
		if(m_Match.Rounds.Count == 1 && m_Match.TurnCount == 1) {
			MatchInfo info = Singleton<CombatInfo>.Instance.Info;

			if(info.PlayerStartStamina == 0 && info.OpponentStartStamina == 0) {
				if(m_LeftAi.State == Category.Offence) {
					rightStamina = DefenseStamina;
					leftStamina = OffenseStamina;
				}else {
					rightStamina = OffenseStamina;
					leftStamina = DefenseStamina;
				}
			}else if(info.PlayerStartStamina > 0 && info.OpponentStartStamina > 0) {
				leftStamina = info.PlayerStartStamina;
				rightStamina = info.OpponentStartStamina;
			}else {
				Debug.LogError("Staminas do not match: " +
					"Alex has done a bad thing! Match id: " + info.Id);
				leftStamina = OffenseStamina;
				rightStamina = OffenseStamina;
			}

			m_Match.Stamp.SetLowestStamina(leftStamina, rightStamina);
		}else {
			// Later turns record stamina before the regain, then add gain plus bonus with a floor
			// of 1, e.g. gain 2 and bonus -3 gives 1.
			m_Match.Stamp.SetLowestStamina(m_Match.Player.Stamina, m_Match.Opponent.Stamina);
			int oppGain = m_Match.Opponent.GetStaminaGain();
			int oppBonus = m_Match.Opponent.GetStaminaBonus();
			int playerGain = m_Match.Player.GetStaminaGain();
			int playerBonus = m_Match.Player.GetStaminaBonus();
			rightStamina = Mathf.Max(oppGain + oppBonus, 1);
			leftStamina = Mathf.Max(playerGain + playerBonus, 1);
		}

		m_Match.Opponent.RegainStamina(rightStamina);
		m_Match.Player.RegainStamina(leftStamina);

		m_Match.Stamp.SetStamina(m_Match.Player.Stamina, m_Match.Opponent.Stamina);
	}

	/// <summary>
	/// Empty hook; subclasses deal hands here.
	/// </summary>
	protected virtual void GetNewSkills(System.Action callback) { }

	protected virtual IEnumerator EndRound() {
		m_Hud.ToggleObjectives(false);
		m_Hud.BeginHealthDrains();
		PrefabSingleton<SFXManager>.Instance.EndRound();
		
		// Without a points victory the round is closed: fighters return to the match's starting
		// positions and all weaknesses heal; the next round is started by the IBR sequence, not
		// here.
		if(!m_Match.PointVictory) {
			m_Director.Commentary(CommType.EndRound, m_Match);
			m_Director.RoundEndAmbiance();
			m_Controller.ResetPosition();

			MonoSingleton<CameraMan>.Instance.CageCam.Stop();
			IBRHack();

			m_LeftAi.Fighter.ActiveEffects.HealAllWeaknesses();
			m_RightAi.Fighter.ActiveEffects.HealAllWeaknesses();

			//Reset Positions
			m_LeftAi.SetPosition(m_Info.PlayerPos);
			m_RightAi.SetPosition(m_Info.OpponentPos);
			yield return null;
		}else {
			MatchOver();
		}
	}

	/// <summary>
	/// Empty hook called during EndRound.
	/// </summary>
	protected virtual void IBRHack() { }

	public virtual void MatchOver() {
		//Results determined by points
		if(!m_Match.MatchOver) {
			float rightPercent = (float)m_Match.Opponent.Health / (float)m_Match.Opponent.MaxHealth;
			float leftPercent = (float)m_Match.Player.Health / (float)m_Match.Player.MaxHealth;

			if(leftPercent > rightPercent) {
				//Victory for left/player
				m_Match.SetResult(m_Match.Player, WinType.Points);
			}else {
				//Victory for right/opponent
				m_Match.SetResult(m_Match.Opponent, WinType.Points);
			}
		}
		EndMatch();
	}

	//When the match ends
	protected virtual void EndMatch() {
		// Must run before the animations, while the timer and TurnCount still hold the final
		// turn's values.
		m_Match.WinTime = GetTime().B;

		m_Director.Commentary(CommType.MatchEnd, m_Match);
		if(m_Match.Location != GameLocation.Sparring) {
			PrefabSingleton<AmbianceManager>.Instance.Descision();
		}

		m_Hud.HideSkills(true, true);
		m_Hud.InitialiseSkills(null, null, null, null);
		m_Hud.ToggleObjectives(false);
		m_Hud.ToggleAll(false);

		MonoSingleton<CameraMan>.Instance.CageCam.Stop();
		// Each win method plays its own animation, then EndAnimations and ToSummary; points and
		// other methods go straight to EndAnimations.
		if(m_Match.Result.WinMethod == WinType.KO) {
			m_Director.KOAnimation(delegate {
				StartCoroutine(m_Director.EndAnimations(delegate {
					StartCoroutine(ToSummary());
				}));
			});
		}else if(m_Match.Result.WinMethod == WinType.Submission) {
			m_Director.SubmissionAnimation(delegate {
				StartCoroutine(m_Director.EndAnimations(delegate {
					StartCoroutine(ToSummary());
				}));
			}, m_LeftAi.Position);
		} else if (m_Match.Result.WinMethod == WinType.TKO) {
			m_Director.TKOAnimation(delegate {
				StartCoroutine(m_Director.EndAnimations(delegate {
					StartCoroutine(ToSummary());
				}));
			});
		} else {
			StartCoroutine(m_Director.EndAnimations(delegate {
				StartCoroutine(ToSummary());
			}));
		}
	}

	/// <summary>
	/// Short pause, then the objects are re-enabled and the advert shown; LeaveCombat runs when the
	/// advert finishes.
	/// </summary>
	private IEnumerator ToSummary() {
		yield return new WaitForSeconds(0.2f);

		m_Director.ToggleDisableableObjects(true);
		m_Director.ShowAdvert(delegate {
			LeaveCombat();
		}, true);
	}

	protected virtual void LeaveCombat() {
		PrefabSingleton<SFXManager>.Instance.StopTimerBeep();
		m_Controller.SetActive(false);
		m_Director.PrepareSummary();
		m_Hud.LeaveCombat();
	}

	protected void UpdateSkills() {
		m_Hud.CheckSkillAvailability(m_LeftTurn, m_RightTurn);
	}

	protected void UpdateHudStats() {
		m_Hud.UpdateInfoPanels(m_Match.Player.Health, m_LeftTurn,
										 m_Match.Opponent.Health, m_RightTurn);
	}
	protected void UpdateEffects() {
		m_Hud.UpdatePanelEffects(m_Match.Player.ActiveEffects, m_Match.Opponent.ActiveEffects);
	}
	//------------------------------------------------------------------------------//	

	//Input Handling
	protected virtual void CheckLocks() {
		// Both flags are needed; the HUD then calls OnTurnComplete.
		if(m_RightLock && m_LeftLock) {
			m_Hud.OnBothLocked(OnTurnComplete);
			m_Hud.PlayerProfile.OnFighterLocked();
		}
	}

	protected virtual void CheckIbrLocks() {
		if(m_RightIBRLock && m_LeftIBRLock) {
			OnIBROver();
		}
	}

	protected virtual void OnIBROver() {
		m_Hud.ToggleAll(false);
		m_Director.ShowAdvert(OnIBRAdShown, true);
	}

	/// <summary>
	/// Second step of the between-rounds chain started by OnIBROver: advert, reset,
	/// PostIBRAnimations, IBRComplete, IBRAnimations, then StartRound.
	/// </summary>
	private void OnIBRAdShown() {
		m_Director.ResetFighters();
		m_Controller.Referee.SnapToStart();
		m_Director.PostIBRAnimations(IBRComplete);
	}

	private void IBRComplete() {
		m_Director.IBRAnimations(() => {
			StartRound();
			UpdateEffects();
			m_Hud.TogglePanels(true, true);
		});
	}

	protected void GetSkills(System.Action callback) {
		// Each hand's weaknesses come from the other fighter's effects.
		var leftHand = GetHand(m_LeftAi, m_Match.Opponent.ActiveEffects);
		var rightHand = GetHand(m_RightAi, m_Match.Player.ActiveEffects);
		m_Hud.InitialiseSkills(leftHand.A, rightHand.A, leftHand.B, rightHand.B, callback);
	}

	/// <summary>
	/// Returns (own skills, opponent skills) for one AI, both weakened by oppEffects and sorted
	/// unless the AI draws in order.
	/// </summary>
	protected Tuple<List<Skill>, List<Skill>> GetHand(CombatAi ai, ResultEffects oppEffects) {
		var mySkills = new List<Skill>();
		var oppSkills = new List<Skill>();

		mySkills = ai.GetSkills(false);
		oppSkills = ai.GetSkills(true);

		ai.ApplyWeakness(mySkills, oppEffects);
		ai.ApplyWeakness(oppSkills, oppEffects);

		if(ai.GetDraw() != DrawType.Ordered) {
			mySkills = Sort(mySkills);
			oppSkills = Sort(oppSkills);
		}

		return Tuple.Create(mySkills, oppSkills);
	}

	protected List<Skill> Sort(List<Skill> skills) {
		// Ordered by the move's sort id, with ties broken by move Id.
		return skills.OrderBy(obj => obj.Move.GetSortId()).ThenBy(obj => obj.Move.Id).ToList();
	}

	//Called when a skill has been selected
	protected virtual void OnSkillSelected(CombatSkillItem skill) {
		// Picks are ignored once the timer stops or the player has locked; a second click on a
		// selected item removes it from the tracker.
		if(m_TurnTimer.IsEnabled && !m_LeftLock) {
			if(skill.IsSelected) {
				skill.ToggleSelected(false);
				m_LeftTurn.RemoveItem(skill);
			}else {
				skill.ToggleSelected(true);
				m_LeftTurn.AddItem(skill);
			}

			m_Director.Commentary(CommType.MoveSelection, m_LeftTurn.MovesCount);
			UpdateSkills();
			m_Hud.UpdatePlayerPanel(m_Match.Player.Health, m_LeftTurn);
		}
		
	}

	public virtual void OnLockPressed() {
		m_Director.Commentary(CommType.Lock, true);
		// Only the left side locks here; the turn ends early only once the right side has locked
		// too.
		m_LeftLock = true;
		PrefabSingleton<SFXManager>.Instance.Lock();
		PrefabSingleton<SFXManager>.Instance.StopTimerBeep();
		CheckLocks();
	}

	public virtual void OnPausePressed() {
		m_Hud.PauseHud();
	}

	/// <summary>
	/// Ends the match as a no-contest win for the opponent, clears tournament and audio state and
	/// leaves through the HUD's fast quit.
	/// </summary>
	public virtual void OnSkipPressed() {
		m_TurnTimer.Toggle(false);
		Singleton<MMAFAnalytics>.Instance.FightSkipped(m_Match.Location.ToString());

		if(Singleton<TournamentInfo>.Instance.Tournament != null) {
			Singleton<TournamentInfo>.Instance.Reset();
		}

		PrefabSingleton<CommentaryManager>.Instance.CleanUp();
		PrefabSingleton<VoiceManager>.Instance.CleanUp();
		PrefabSingleton<SFXManager>.Instance.CleanUp();
		m_Controller.SetActive(false);
		m_Match.SetResult(m_Match.Opponent, WinType.NoContest);
		m_Hud.FastQuit();
		Singleton<CombatInfo>.Instance.Clear();
	}

	//<------ Generic Assists ---------
	protected void LeftAttack() {
		// Both sides are always set together, so their roles stay opposite.
		m_LeftAi.SetState(Category.Offence);
		m_RightAi.SetState(Category.Defence);
	}

	protected void RightAttack() {
		m_LeftAi.SetState(Category.Defence);
		m_RightAi.SetState(Category.Offence);
	}
}

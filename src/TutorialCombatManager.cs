/*
 * Runs scripted tutorial fights on top of CombatManager. Initialise hides parts of the HUD,
 * replaces the right side with a computer AI, links the two sides and hooks card hold events. It
 * then calls the TutorialInitialise hook, where subclasses fill the dialog turn lists, and starts
 * the round. Each StartTurn clears the locks, advances the turn count, rebuilds both TurnTrackers
 * and deals cards. After a short delay it enables the wait timer and calls TutorialStartTurn,
 * which opens tutorial dialogs whose PlayEffects and StopEffects callbacks drive the HUD
 * highlights. The opponent locks when the wait timer calls UpdateAiLock or soon after the player
 * locks, and its cards are picked at turn completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialCombatManager : CombatManager
{
	/// <summary>
	/// Counts the player's currently selected cards. OnSkillSelected raises and lowers it, and
	/// StartTurn resets it to 0.
	/// </summary>
	protected int m_SkillsSelected;
	/// <summary>
	/// Becomes true once the first selection of a turn has passed through TutorialSkillSelected, so
	/// the selection dialog opens at most once per turn. StartTurn clears it.
	/// </summary>
	protected bool m_SelectedSkillTurn;
	
	private ParticleEffect m_FxLock;
	private ParticleEffect m_FxPlayerHealth;
	private ParticleEffect m_FxPlayerStamina;
	private ParticleEffect m_FxOpponentHealth;
	private ParticleEffect m_FxOpponentStamina;
	/// <summary>
	/// Its callback, UpdateAiLock, locks the opponent. It is enabled only after the cards appear,
	/// and it is disabled again when it locks.
	/// </summary>
	private Timer m_WaitTimer;

	/// <summary>
	/// Turn numbers that open the next tutorial event at the start of the turn. The list is empty
	/// unless a subclass fills it.
	/// </summary>
	protected List<int> m_DialogTurns = new List<int>();
	/// <summary>
	/// Turn numbers that open the next tutorial event on the first card selection of that turn.
	/// </summary>
	protected List<int> m_DialogTurnsSelect = new List<int>();

	protected override void Awake()
	{
		base.Awake();

		// The timer starts disabled and reset, so the opponent cannot lock before the first turn's
		// cards are shown.
		m_WaitTimer = new Timer(1.0f, UpdateAiLock);
		m_WaitTimer.Toggle(false);
		m_WaitTimer.Reset();
	}

	public override void Initialise(CombatFighterManager controller)
	{
		base.Initialise(controller);

		// m_Director must be a TutorialCombatDirector here. Any other type makes the cast null,
		// and the subscription on the next line then throws.
		TutorialCombatDirector director = m_Director as TutorialCombatDirector;
		director.CombatComplete += LeaveCombat;

		// Turn off hud
		m_Hud.ToggleTimer(false);
		m_Hud.ToggleBtnScreenshot(false);
		m_Hud.TogglePause(false);

		// Set bots
		m_RightAi = Data.Instance.Combat.CreateComputerAi(m_Match.Difficulty, m_Match.Opponent, "ais3");
		
		// Set player and enemy positions

		m_LeftAi.SetPosition(CombatInfo.Instance.Info.PlayerPos);
		// m_RightAi was just replaced, so its position, opponent link and draw type must all be
		// set after the replacement.
		m_RightAi.SetPosition(CombatInfo.Instance.Info.OpponentPos);

		m_LeftAi.SetOpponent(m_RightAi);
		m_RightAi.SetOpponent(m_LeftAi);
		
		// Set draw types
		m_LeftAi.SetDraw(CombatInfo.Instance.Info.PlayerDrawType);
		m_RightAi.SetDraw(CombatInfo.Instance.Info.OpponentDrawType);

		// Set listeners for skills
		List<CombatSkillItem> skills = m_Hud.GetAllSkillItems();
		
		// Holding any card, on either side, closes the open dialog.
		skills.ForEach(s => s.HeldDown += OnSkillHeldDown);
       
		// Subclass setup runs before StartRound, so the dialog lists and HUD toggles are in place
		// when turn 1 begins.
		TutorialInitialise();

		StartRound();
	}

	protected virtual void TutorialInitialise()
	{
	}

	protected virtual void TutorialStartTurn()
	{
		// StartTurn has already incremented TurnCount, so the first turn is 1. The current dialog
		// is closed, then the event index advances and the next tutorial event opens.
		if (m_DialogTurns.Contains(m_Match.TurnCount))
		{
			Dialogger.Instance.CloseDialog(() =>
			{
				GameState.User.Tutorial.IncreaseEventIndex();
				Dialogger.Instance.TutorialEvent(PlayEffects, StopEffects);
			});
		}
	}

	protected virtual bool TutorialLockPressed()
	{
		return true;
	}

	protected virtual void TutorialSkillSelected()
	{
		// Does its work on the first selection of a turn, or again while a special event is
		// showing. The close callback opens the next event only for a first selection on a listed
		// turn, then marks the turn so later selections only close dialogs.
		bool isSpecial = Data.Instance.Tutorial.IsEventSpecial();

		// Cannot trigger dialog while in special state, postpone until after
		if (!m_SelectedSkillTurn || isSpecial)
		{
			Dialogger.Instance.CloseDialog(() =>
			{
				if (!m_SelectedSkillTurn && m_DialogTurnsSelect.Contains(m_Match.TurnCount))
				{
					GameState.User.Tutorial.IncreaseEventIndex();
					Dialogger.Instance.TutorialEvent(PlayEffects, StopEffects);
				}

				m_SelectedSkillTurn = true;
			});
		}
	}

	protected override void Update()
	{
		base.Update();

		// Out of the DOJO settings not allowed
		m_Hud.ToggleBtnSettings(!m_LeftLock);

		// Advances the wait timer by the frame time so it can reach UpdateAiLock.
		m_WaitTimer.Update(Time.deltaTime);
	}
    
	protected override void GetNewSkills(System.Action callback)
	{
		GetSkills(callback);

		base.GetNewSkills(callback);
	}

	void UpdateAiLock()
	{
		// Disables and resets the timer so it cannot lock the opponent twice in a turn. CheckLocks
		// then judges whether both sides are locked.
		SFXManager.Instance.Lock();
		m_WaitTimer.Toggle(false);
		m_WaitTimer.Reset();
		m_RightLock = true;
		CheckLocks();
	}
    
	protected override void StartTurn()
	{
		m_Hud.ToggleBleed(true);
		m_Hud.TogglePanels(true, true);
		m_Hud.ToggleLock(true);
		// All four lock flags are cleared so that neither side starts the turn locked.
		m_RightLock = false;
		m_LeftLock = false;
		m_RightIBRLock = false;
		m_LeftIBRLock = false;

		// Begin turn count once, to get it started
		m_Match.TurnCount++;

		// Remove stamina effects
		m_Match.ClearStaminaEffects();
        
		m_Hud.ChangeTurnCount(m_Match.TurnCount);

		if (m_Match.RoundOver)
		{
			SFXManager.Instance.Clacker();
		}

		// Get current value of stamina
		UpdateStamina();

		// Initialise the turn values
		m_LeftTurn = new TurnTracker(m_Match.Player.Stamina, m_LeftAi.State);
		// The trackers must be built after UpdateStamina, because they copy the stamina values it
		// leaves on the match.
		m_RightTurn = new TurnTracker(m_Match.Opponent.Stamina, m_RightAi.State);

		// Update the stats
		UpdateHudStats();

		// Reset shake
		ObjectShake shake = m_ShakeObject.GetComponent<ObjectShake>();

		if (shake != null)
		{
            // Reset pod shake
          shake.ResetPos();
        }
        
		// Reset the timer
		m_WaitTimer.Reset();

		// Add skills
		System.Action callback = () =>
		{
			// Once the cards are dealt, this waits 0.1 seconds before revealing the cards,
			// starting both timers and firing the subclass turn hook.
			UnityExtensions.WaitFor(this, 0.1f, () =>
			{
				m_Hud.ShowSkills();
				m_Hud.ToggleSkills(true);
				m_Hud.ToggleTimer(true);
				m_WaitTimer.Toggle(true);
				TutorialStartTurn();
			});
		};

		GetNewSkills(callback);

		// These resets run as soon as GetNewSkills returns, which may be before the delayed
		// callback runs.
		m_SelectedSkillTurn = false;
		m_SkillsSelected = 0;
	}

	public void SetFx(ParticleEffect lockIn, ParticleEffect playerHealth, ParticleEffect opponentHealth, ParticleEffect playerStamina, ParticleEffect opponentStamina)
	{
		m_FxLock = lockIn;
		m_FxPlayerHealth = playerHealth;
		m_FxPlayerStamina = playerStamina;
		m_FxOpponentHealth = opponentHealth;
		m_FxOpponentStamina = opponentStamina;
	}

	protected void PlayEffects()
	{
		// Both effect callbacks expect the active dialog to be a TutorialEventDialog whose Data is
		// a TutorialEvent.
		TutorialEventDialog dialog = Dialogger.Instance.ActiveDialog as TutorialEventDialog;
		TutorialEvent current = dialog.Data as TutorialEvent;

		// Clears coroutines already running on the dialog before new effect steps are scheduled on
		// it.
		dialog.StopAllCoroutines();

		// After EffectDelay, each listed effect plays. Most branches call SetButtonTags once their
		// animation ends.
		UnityExtensions.WaitFor(dialog, current.EffectDelay, () =>
		{
			// Play the effect(s) for this dialog
			foreach (TutorialEffect effect in current.Effects)
			{
				// Toggle the corresponding object
				switch (effect)
				{
					case TutorialEffect.None:
						dialog.SetButtonTags();
						break;
					case TutorialEffect.Cards:
						ChainEffect(TutorialCardFx.Standard, false);
						break;
					case TutorialEffect.Secondaries:
						ChainEffect(TutorialCardFx.Perk, false);
						break;
					case TutorialEffect.CardStaminas:
						ChainEffect(TutorialCardFx.Stamina, true);
						break;
					case TutorialEffect.CardValues:
						ChainEffect(TutorialCardFx.Value, false);
						break;
					case TutorialEffect.CardTargets:
						ChainEffect(TutorialCardFx.Target, true);
						break;
					case TutorialEffect.Health:
						// Health takes 3 seconds after EffectDelay: the flashes play, the health
						// displays update after 2 seconds, and after 1 more second the drains
						// begin and the tags are set.
						m_FxPlayerHealth.Play();
						m_FxOpponentHealth.Play();

						UnityExtensions.WaitFor(dialog, 2.0f, () =>
						{
							m_Hud.PlayerProfile.TutorialUpdateHealth();
							m_Hud.OpponentProfile.TutorialUpdateHealth();

							UnityExtensions.WaitFor(dialog, 1.0f, () =>
							{
								m_Hud.BeginHealthDrains();
								dialog.SetButtonTags();
							});
						});
						break;
					case TutorialEffect.Stamina:
						m_FxPlayerStamina.Play();
						m_FxOpponentStamina.Play();

						UnityExtensions.WaitFor(dialog, 2.0f, () =>
						{
							// The player's stamina comes from this turn's tracker, while the
							// opponent's comes from the match.
							m_Hud.PlayerProfile.TutorialUpdateStamina(m_LeftTurn.RemainingStamina);
							m_Hud.OpponentProfile.TutorialUpdateStamina(m_Match.Opponent.Stamina);
							dialog.SetButtonTags();
						});
						break;
					case TutorialEffect.Lock:
						// The tags are set here only when Lock is the sole effect. Otherwise
						// another branch sets them.
						if (current.Effects.Count == 1)
						{
							dialog.SetButtonTags();
						}

						UnityExtensions.WaitFor(dialog, current.LockEffectDelay, () =>
						{
							m_FxLock.Play();
						});
						break;
				}
			}
		});
	}

	/// <summary>
	/// Mirrors PlayEffects. Card staminas and targets are stopped on every card because ChainEffect
	/// played them on both sides, and the other card effects are stopped only on player cards.
	/// </summary>
	protected void StopEffects()
	{
		TutorialEventDialog dialog = Dialogger.Instance.ActiveDialog as TutorialEventDialog;
		TutorialEvent current = dialog.Data as TutorialEvent;

		dialog.StopAllCoroutines();

		// Play the effect(s) for this dialog
		foreach (TutorialEffect effect in current.Effects)
		{
			// Toggle the corresponding object
			switch (effect)
			{
				case TutorialEffect.Cards:
					m_Hud.GetPlayerSkills().ForEach(s => s.StopFx(TutorialCardFx.Standard));
					break;
				case TutorialEffect.Secondaries:
					m_Hud.GetPlayerSkills().ForEach(s => s.StopFx(TutorialCardFx.Perk));
					break;
				case TutorialEffect.CardStaminas:
					m_Hud.GetAllSkillItems().ForEach(s => s.StopFx(TutorialCardFx.Stamina));
					break;
				case TutorialEffect.CardValues:
					m_Hud.GetPlayerSkills().ForEach(s => s.StopFx(TutorialCardFx.Value));
					break;
				case TutorialEffect.CardTargets:
					m_Hud.GetAllSkillItems().ForEach(s => s.StopFx(TutorialCardFx.Target));
					break;
				case TutorialEffect.Health:
					m_FxPlayerHealth.Stop();
					m_FxOpponentHealth.Stop();
					break;
				case TutorialEffect.Stamina:
					m_FxPlayerStamina.Stop();
					m_FxOpponentStamina.Stop();
					break;
				case TutorialEffect.Lock:
					m_FxLock.Stop();
					break;
			}
		}
	}

	protected void SpawnLockInDialog()
	{
		// Opens the lock-in special event only when no dialog is showing.
		if (!Dialogger.Instance.HasDialog)
		{
			TutorialEvent data = GameState.User.Tutorial.GetSpecialEvent("tse1");
			Dialogger.Instance.TutorialEvent(PlayEffects, StopEffects, data);
		}
	}

	protected void SpawnOpponentCardDialog(CombatSkillItem skill)
	{
		// An opponent card tap does nothing while a special event shows.
		bool isSpecial = Data.Instance.Tutorial.IsEventSpecial();

		// Cannot trigger dialog while in special state, postpone until after
		if (!isSpecial)
		{
			Dialogger.Instance.CloseDialog(() =>
			{
				if (!Dialogger.Instance.HasDialog)
				{
					TutorialEvent data = GameState.User.Tutorial.GetSpecialEvent("tse2");
					Dialogger.Instance.TutorialEvent(PlayEffects, StopEffects, data);
				}
				else
				{
					ButtonManager.Instance.ToggleInput(true);
				}
			});

			// Input is turned off right away. The close callback turns it back on only if a dialog
			// is still open; otherwise it opens the special event.
			ButtonManager.Instance.ToggleInput(false);
		}
	}

	/// <summary>
	/// Highlights the cards at index 0, 1 and 2 one second apart, then sets the button tags. It
	/// needs at least three player cards, and three opponent cards when bothSides is true.
	/// </summary>
	private void ChainEffect(TutorialCardFx fx, bool bothSides)
	{
		int index = 0;

		ToggleSkillStat(fx, index, bothSides);

		TutorialEventDialog dialog = Dialogger.Instance.ActiveDialog as TutorialEventDialog;

		UnityExtensions.WaitFor(dialog, 1.0f, () =>
		{
			index = 1;
			ToggleSkillStat(fx, index, bothSides);

			UnityExtensions.WaitFor(dialog, 1.0f, () =>
			{
				index = 2;
				ToggleSkillStat(fx, index, bothSides);

				// Send to dialog it is safe to set button tags
				dialog.SetButtonTags();
			});
		});
	}

	/// <summary>
	/// With toggleRight set, the opponent card at the same index is treated too. Standard has no
	/// case, so it only plays the effect.
	/// </summary>
	private void ToggleSkillStat(TutorialCardFx fx, int index, bool toggleRight)
	{
		CombatSkillItem playerSkill = m_Hud.GetPlayerSkills()[index];
		CombatSkillItem oppSkill = m_Hud.GetOpponentSkills()[index];

		playerSkill.PlayFx(fx);

		if (toggleRight)
		{
			oppSkill.PlayFx(fx);
		}

		switch (fx)
		{
			case TutorialCardFx.Value:
				m_Hud.ToggleSkillValue(true, playerSkill);

				if (toggleRight)
				{
					m_Hud.ToggleSkillValue(true, oppSkill);
				}
				break;
			case TutorialCardFx.Target:
				m_Hud.ToggleSkillTarget(true, playerSkill);

				if (toggleRight)
				{
					m_Hud.ToggleSkillTarget(true, oppSkill);
				}
				break;
			case TutorialCardFx.Stamina:
				m_Hud.ToggleSkillStamina(true, playerSkill);

				if (toggleRight)
				{
					m_Hud.ToggleSkillStamina(true, oppSkill);
				}
				break;
			case TutorialCardFx.Perk:
				m_Hud.ToggleSkillPerk(true, playerSkill);

				if (toggleRight)
				{
					m_Hud.ToggleSkillPerk(true, oppSkill);
				}
				break;
		}
	}

	protected virtual void SendTurnAnalytics()
	{
	}

	//---------------------------------------------------------------------------------------------
	//-------------------------------EVENT HANDLERS
	//---------------------------------------------------------------------------------------------
    
	public override void OnLockPressed()
	{
		// Stop all current dialog
		Audio.Instance.StopAllSounds(Audio.Type.Commentary);
		Audio.Instance.StopAllSounds(Audio.Type.Voice);

		Dialogger.Instance.CloseDialog(() =>
		{
			// When the subclass hook returns false, the analytics, the base lock handling and the
			// opponent lock are all skipped.
			bool success = TutorialLockPressed();

			if (success)
			{
				SendTurnAnalytics();
				
				base.OnLockPressed();

				// An enabled timer means the opponent has not locked yet. With 5 seconds left on
				// the turn timer it locks 0.5 seconds later, and with 1.5 seconds left it locks at
				// once.
				if (m_WaitTimer.IsEnabled)
				{
					if (m_TurnTimer.GetTimeLeft() > 2.0f)
					{
						m_WaitTimer.Toggle(false);
						m_WaitTimer.Reset();

						// Just waited for player, so delay before locking in
						UnityExtensions.WaitFor(this, 0.5f, UpdateAiLock);
					}
					else
					{
						// Forced to push, no need to wait
						UpdateAiLock();
					}
				}
			}
		});
	}
	
	private void OnSkillHeldDown(CombatSkillItem skill)
	{
		Dialogger.Instance.CloseDialog(null);
	}

	protected override void OnSkillSelected(CombatSkillItem skill)
	{
		// The lock button is turned on after every selection change.
		m_Hud.ToggleLock(true);

		// Once the player has locked, selections no longer change the tracker or the count.
		if (!m_LeftLock)
		{
			if (skill.IsSelected)
			{
				skill.ToggleSelected(false);
				m_LeftTurn.RemoveItem(skill);
				m_SkillsSelected--;
			}
			else
			{
				skill.ToggleSelected(true);
				m_LeftTurn.AddItem(skill);
				m_SkillsSelected++;

				// Trigger dialog...will not spawn if no listener
				TutorialSkillSelected();
			}
		}
	}

	protected override void OnTurnComplete()
	{
		Dialogger.Instance.CloseDialog(null);

		List<CombatSkillItem> playerSkills = m_Hud.GetPlayerSkills();
		// The player's cards go into the tracker first, so SetOpponentSkills can read the player's
		// chosen skills.
		m_LeftTurn.SetSkills(playerSkills);

		SetOpponentSkills();
		m_RightTurn.SetSkills(m_Hud.GetOpponentSkills());

		base.OnTurnComplete();
	}

	protected override IEnumerator EndRound()
	{
		yield return StartCoroutine(base.EndRound());

		Audio.Instance.StopAllSounds(Audio.Type.Commentary);
		Audio.Instance.StopAllSounds(Audio.Type.Voice);
	}

	protected override void EndMatch()
	{
		base.EndMatch();

		Audio.Instance.StopAllSounds(Audio.Type.Commentary);
		Audio.Instance.StopAllSounds(Audio.Type.Voice);
	}

	protected override void LeaveCombat()
	{
		// CombatOverviewHud is recorded as the last path before the base leave runs.
		// CombatComplete also reaches this method.
		SceneManager.Instance.SetLastPath<CombatOverviewHud>();

		base.LeaveCombat();
	}

	//---------------------------------------------------------------------------------------------
	//-------------------------------UTILIY OPP
	//---------------------------------------------------------------------------------------------
   
	private void SetOpponentSkills()
	{
		// The player's chosen skills are copied into the left AI so that ChooseMoves can respond
		// to them.
		List<Skill> playerChosen = new List<Skill>();

		for (int i = 0; i < m_LeftTurn.ChosenSkills.Count; i++)
		{
			playerChosen.Add(m_LeftTurn.ChosenSkills[i].Skill);
		}
        
		m_LeftAi.SetChosen(playerChosen);
		// This cast relies on Initialise having replaced m_RightAi with the result of
		// CreateComputerAi.
		ComputerAi ai = (ComputerAi) m_RightAi;

		List<Skill> skills = ai.ChooseMoves();
		for (int i = 0; i < skills.Count; i++)
		{
			// Picks stop once the right tracker reports zero stamina, or once the number of picks
			// reaches the right AI's skill count. For example, with picks A and B and no stamina
			// left after A, only A is highlighted.
			if (m_RightTurn.RemainingStamina == 0 || i >= m_RightAi.Skills.Count)
				break;

			List<CombatSkillItem> available = m_Hud.GetOpponentSkills();

			for (int s = 0; s < available.Count; s++)
			{
				// Compares by reference, so only the exact skill objects in the HUD match. A pick
				// highlights only the first unselected card with the same skill.
				if ((object)skills[i] == (object)available[s].Skill && !available[s].IsSelected)
				{
					m_Hud.HighlightOpponentSkill(s, true);
					m_RightTurn.AddItem(skills[i].Stamina);
					break;
				}
			}
		}
	}
    
	protected override void OnIBROver()
	{
		base.OnIBROver();
	}
    
	//---------------------------------------------------------------------------------------------
	//-------------------------------LOCKIN OVERRIDES
	//---------------------------------------------------------------------------------------------
    
	public override void OnPausePressed()
	{
		
	}

	protected override void IBRHack()
	{
		// Lock out both players locks
		m_LeftIBRLock = true;
		m_RightIBRLock = true;

		// The base check runs with both IBR locks set, because the override below forces them
		// anyway.
		CheckIbrLocks();
	}

	protected override void CheckIbrLocks()
	{
		// Both IBR locks are forced to true before every base check, however they were reached.
		m_RightIBRLock = true;
		m_LeftIBRLock = true;
        
		base.CheckIbrLocks();
	}
}

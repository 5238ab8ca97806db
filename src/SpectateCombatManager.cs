/*
 * Drives a combat the local user only watches. Each side's starting skills and chosen skills are
 * fetched by polling Kimura on a repeating timer. m_PollTimer is re-armed for whichever phase is
 * current, Init or Chosen, and the left side is always fetched first, then the right. The HUD
 * fills once both skill sets arrive, and the turn resolves once both sides' choices are locked.
 * m_TurnLocked keeps the base turn completion from running more than once per turn.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

public class SpectateCombatManager : CombatManager
{
	private List<Skill> m_LeftChosen;
	private List<Skill> m_RightChosen;

	/// <summary>
	/// Built with 1 in Initialise and advanced by Time.deltaTime each frame in Update.
	/// </summary>
	private Timer m_PollTimer;
	private List<Skill> m_BottomSkills;
	private List<Skill> m_BottomFeints;
	private List<Skill> m_TopSkills;
	private List<Skill> m_TopFeints;

	/// <summary>
	/// Set when the base turn completion has run; cleared in GetNewSkills.
	/// </summary>
	private bool m_TurnLocked;

	private enum PollType { None, Init, Chosen, IBR }
	private PollType m_Type;

	protected override void Update()
	{
		base.Update();
		m_PollTimer.Update(Time.deltaTime);
	}

	private void OnGUI()
	{
	}

	/// <summary>
	/// Clears earlier subscribers so only one handler is attached. None and IBR attach nothing, but
	/// the timer is still reset and started.
	/// </summary>
	private void ChangePollType(PollType type)
	{
		m_PollTimer.ClearEvents();
		m_Type = type;
		switch (m_Type)
		{
			case PollType.Init :
				m_PollTimer.Complete += OnInitPollTimerComplete;
				break;
			case PollType.Chosen :
				m_PollTimer.Complete += OnChosenPollTimer;
				break;
		}

		m_PollTimer.Reset();
		m_PollTimer.Toggle(true);
	}

	public override void Initialise(CombatFighterManager controller)
	{
		base.Initialise(controller);

		m_TurnLocked = false;

		m_PollTimer = new Timer(1);
		m_PollTimer.Toggle(false);

		// The right side gets a fresh CombatAi bound to the match opponent, and the two AIs are
		// then linked to each other.
		m_RightAi = new CombatAi();
		m_RightAi.Initialise(m_Match.Opponent);

		m_LeftAi.SetOpponent(m_RightAi);
		m_RightAi.SetOpponent(m_LeftAi);

		StartRound();
	}

	protected override void StartTurn()
	{
		base.StartTurn();

		// Nulling all four lists makes the next Init poll fetch both sides again.
		m_BottomSkills = null;
		m_BottomFeints = null;
		m_TopSkills = null;
		m_TopFeints = null;

		GetNewSkills(null);
	}

	/// <summary>
	/// On failure the request is retried by calling FlipCoin again with the same callback.
	/// </summary>
	protected override void FlipCoin(System.Action callback = null)
	{
		MonoSingleton<Kimura>.Instance.AttackOrder(m_Match.Rounds.Count, (bool left) => {
			OnCoinFlipped(left, callback);
		}, () => {
			FlipCoin(callback);
		});
	}

	private void OnCoinFlipped(bool leftFirst, System.Action callback)
	{
		if (leftFirst)
		{
			LeftAttack();
		}
		else
		{
			RightAttack();
		}

		Debug.Log("AI State : " + m_LeftAi.State);
		m_Hud.ShowCoinStatus(m_LeftAi.State, callback);
	}

	protected override void StartRound()
	{
		m_Director.ToggleDisableableObjects(false);
		m_Hud.ToggleSkills(false);
		m_Match.ClearFighterEffects();

		m_Match.NextRound();
		m_Director.RoundStartAmbiance();
		FlipCoin(StartTurn);
	}

	protected override void GetNewSkills(System.Action callback)
	{
		m_TurnLocked = false;
		ChangePollType(PollType.Init);
		base.GetNewSkills(callback);
	}

	/// <summary>
	/// The timer is stopped before polling and re-armed by PollInit only when the request
	/// completes.
	/// </summary>
	private void OnInitPollTimerComplete()
	{
		m_PollTimer.Toggle(false);
		m_PollTimer.Reset();

		if (m_BottomSkills == null)
		{
			PollInit(true, MonoSingleton<Kimura>.Instance.Challenge.Message.OpponentFighterId);
		}
		else if (m_TopSkills == null)
		{
			PollInit(false, MonoSingleton<Kimura>.Instance.Challenge.Message.FighterId);
		}
	}

	/// <summary>
	/// A success stores the skills for one side. Once both sides are filled, the HUD is
	/// initialised; otherwise the Init poll is re-armed to fetch the other side. A failure re-arms
	/// only if the mode is still Init.
	/// </summary>
	private void PollInit(bool isLeft, string fighterId)
	{
		MonoSingleton<Kimura>.Instance.PollInitialise(fighterId, m_Match.Rounds.Count, m_Match.TurnCount,
		(JsonObject data) => {
			Debug.LogWarning("Skills not  null for " + ((isLeft) ? "Left" : "Right"));
			if (isLeft)
			{
				AssignSkills(m_LeftAi, ref m_BottomSkills, ref m_BottomFeints, data);
			}
			else
			{
				AssignSkills(m_RightAi, ref m_TopSkills, ref m_TopFeints, data);
			}

			if (m_BottomSkills != null && m_TopSkills != null)
			{
				Debug.LogWarning("Initialising skills");
				m_Hud.InitialiseSkills(m_BottomSkills, m_TopSkills, m_BottomFeints, m_TopFeints,
					() => {
					m_Hud.ShowSkills();
					m_Hud.ToggleSkills(true);
					UpdateSkills();
					m_Hud.ToggleTimer(true);
					m_Hud.ToggleLock(true);
				});
			}
			else
			{
				ChangePollType(PollType.Init);
			}
		}, () => {
			Debug.LogError("Fail Init");
			if (m_Type == PollType.Init)
			{
				ChangePollType(PollType.Init);
			}
		});
	}

	/// <summary>
	/// Each AI gets the other fighter's weaknesses: the left AI uses the opponent's ActiveEffects,
	/// and the right uses the player's. Lists are sorted unless the AI draws in order.
	/// </summary>
	private void AssignSkills(CombatAi ai, ref List<Skill> skills, ref List<Skill> feints, JsonObject json)
	{
		skills = PvPSerialiser.DeserialiseInitSkills(json, "skills");
		feints = PvPSerialiser.DeserialiseInitSkills(json, "feints");

		if (ai.GetDraw() != DrawType.Ordered)
		{
			skills = Sort(skills);
			feints = Sort(feints);
		}
		
		ResultEffects effects = m_Match.Player.ActiveEffects;
		if (ai == m_LeftAi)
		{
			effects = m_Match.Opponent.ActiveEffects;
		}

		ai.ApplyWeakness(skills, effects);
		ai.ApplyWeakness(feints, effects);
		ai.SetSkills(skills);
	}

	private void OnChosenPollTimer()
	{
		m_PollTimer.Toggle(false);
		m_PollTimer.Reset();

		if (m_LeftChosen == null)
		{
			PollChosen(true, MonoSingleton<Kimura>.Instance.Challenge.Message.OpponentFighterId);
		}
		else if (m_RightChosen == null)
		{
			PollChosen(false, MonoSingleton<Kimura>.Instance.Challenge.Message.FighterId);
		}
	}

	/// <summary>
	/// A success locks that side and calls CheckLocks, which keeps polling until both sides are
	/// locked.
	/// </summary>
	private void PollChosen(bool isLeft, string fighterId)
	{
		MonoSingleton<Kimura>.Instance.PollChosen(fighterId, m_Match.Rounds.Count, m_Match.TurnCount,
		(JsonObject data) => {
			if (isLeft)
			{
				m_LeftChosen = PvPSerialiser.DeserialiseChosenSkills(data, m_Hud, true);
				SetChosenSkills(isLeft, m_LeftChosen);
				m_LeftTurn.SetSkills(m_Hud.GetSkills(isLeft));
				m_LeftLock = true;
			}
			else
			{
				m_RightChosen = PvPSerialiser.DeserialiseChosenSkills(data, m_Hud, false);
				SetChosenSkills(isLeft, m_RightChosen);
				m_RightTurn.SetSkills(m_Hud.GetSkills(isLeft));
				m_RightLock = true;
			}

			CheckLocks();
		}, () => {
			Debug.LogError("Fail Init");
			if (m_Type == PollType.Chosen)
			{
				ChangePollType(PollType.Chosen);
			}
		});
	}

	/// <summary>
	/// Polling is re-armed before base.CheckLocks is called, so it runs while either lock is still
	/// open.
	/// </summary>
	protected override void CheckLocks()
	{
		if (!m_LeftLock || !m_RightLock)
		{
			ChangePollType(PollType.Chosen);
		}
		
		base.CheckLocks();
	}

	protected override void IBRHack()
	{
		m_LeftIBRLock = true;
		m_RightIBRLock = true;
		CheckIbrLocks();
	}

	/// <summary>
	/// Both IBR locks are forced on, because weaknesses are not exchanged while spectating.
	/// </summary>
	protected override void CheckIbrLocks()
	{
		m_RightIBRLock = true;
		m_LeftIBRLock = true;
		base.CheckIbrLocks();
	}

	protected override void OnTurnComplete()
	{
		if (m_LeftLock && m_RightLock && !m_TurnLocked)
		{
			m_TurnLocked = true;
			base.OnTurnComplete();
		}
		else
		{
			ChangePollType(PollType.Chosen);
		}
	}

	protected override void EndMatch()
	{
		m_PollTimer.Toggle(false);
		ChangePollType(PollType.None);
		base.EndMatch();
	}

	/// <summary>
	/// Clearing both chosen lists makes OnChosenPollTimer fetch the left side first again.
	/// </summary>
	public override void OnLockPressed()
	{
		m_Hud.ToggleLock(false);
		m_LeftChosen = null;
		m_RightChosen = null;
		ChangePollType(PollType.Chosen);
	}

	/// <summary>
	/// For each chosen skill, the first HUD item holding the same Skill instance that is not yet
	/// selected is highlighted, and its stamina is added to that side's turn.
	/// </summary>
	private void SetChosenSkills(bool isLeft, List<Skill> chosen)
	{
		if (chosen == null)
		{
			return;
		}

		for (int i = 0; i < chosen.Count; ++i)
		{
			List<CombatSkillItem> skills = m_Hud.GetSkills(isLeft);
			for (int j = 0; j < skills.Count; ++j)
			{
				if (chosen[i] == skills[j].Skill && !skills[j].IsSelected)
				{
					if (isLeft)
					{
						m_Hud.HighlightPlayerSkill(j);
						m_LeftTurn.AddItem(chosen[i].Stamina);
					}
					else
					{
						m_Hud.HighlightOpponentSkill(j, true);
						m_RightTurn.AddItem(chosen[i].Stamina);
					}
					break;
				}
			}
		}
	}
}

/*
 * Runs a combat where two AI fighters face each other with no human input. Initialise gives each
 * side a HardestAi, pairs them and starts the round. StartTurn arms a wait timer with a random
 * duration, and when it fires, UpdateAiLock locks both sides and calls CheckLocks. On turn
 * completion, SetOpponentSkills lets each AI pick moves and marks matching HUD skills before both
 * turn records take them. IBR locks are forced true for both sides.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// No controller because 2 ais fight
	/// </summary>
	public class EvECombatManager : CombatManager
	{
		private Timer m_WaitTimer;

		//---------------------------------------------------------------------
		public EvECombatManager() : base()
		{

		}

		//---------------------------------------------------------------------
		protected override void Awake()
		{
			base.Awake();

			// The timer starts disabled and only counts once StartTurn arms it; its callback is
			// what ends each turn.
			m_WaitTimer = new Timer(UpdateAiLock);
			m_WaitTimer.Toggle(false);
			m_WaitTimer.Reset();
		}

		//---------------------------------------------------------------------
		public override void Initialise(CombatFighterManager controller)
		{
			base.Initialise(controller);

			m_PlayerAi = new HardestAi();
			m_PlayerAi.Initialise(m_Match.Player);

			m_OpponentAi = new HardestAi();
			m_OpponentAi.Initialise(m_Match.Opponent);

			//Assign opponent to each
			m_PlayerAi.SetOpponent(m_OpponentAi);
			m_OpponentAi.SetOpponent(m_PlayerAi);
			
			StartRound();
		}

		//---------------------------------------------------------------------
		protected override void GetNewSkills(System.Action callback)
		{
			GetSkills(callback);
			base.GetNewSkills(callback);
		}

		//---------------------------------------------------------------------
		protected override void Update()
		{
			base.Update();
			// Advanced by frame time only while enabled, so the wait elapses in scaled seconds.
			m_WaitTimer.Update(Time.deltaTime);
		}

		//---------------------------------------------------------------------
		private void UpdateAiLock()
		{
			// Disabling and resetting here keeps the timer from firing again before the next
			// StartTurn re-arms it.
			m_WaitTimer.Toggle(false);
			m_WaitTimer.Reset();
			// Both sides lock together, as neither waits on a player.
			m_RightLock = true;
			m_LeftLock = true;

			CheckLocks();
		}

		//---------------------------------------------------------------------
		protected override void StartTurn()
		{
			base.StartTurn();

			//Timer for the AI to "think"
			m_WaitTimer.Reset();
			// A fresh think time is drawn each turn and becomes the timer's duration before it is
			// enabled.
			float actor = Utilities.GetRandom(3, 7);
			m_WaitTimer.Initialise(actor);
			m_WaitTimer.Toggle(true);
		}

		//---------------------------------------------------------------------
		protected override void OnTurnComplete()
		{
			// Selection runs first so the HUD marks exist when both turn records copy their
			// skills.
			SetOpponentSkills();
			m_RightTurn.SetSkills(m_Hud.GetOpponentSkills());
			m_LeftTurn.SetSkills(m_Hud.GetPlayerSkills());

			base.OnTurnComplete();
		}
		

		//---------------------------------------------------------------------
		protected override void OnIBROver()
		{
			base.OnIBROver();
		}

		//---------------------------------------------------------------------
		private void SetOpponentSkills()
		{
			ComputerAi opponentAi = (ComputerAi)m_OpponentAi;

			// Get the moves to select
			List<Skill> toSelect = opponentAi.ChooseMoves();
			// Moves are tried in the AI's order; once remaining stamina hits zero the loop stops,
			// so later moves are never tried.
			for (int i = 0; i < toSelect.Count; ++i)
			{
				// Stop when you run out of space or opponent runs out of skills
				if (m_RightTurn.RemainingStamina == 0
					|| i >= m_OpponentAi.Skills.Count)
				{
					break;
				}

				List<CombatSkillItem> skills = m_Hud.GetOpponentSkills();
				for (int j = 0; j < skills.Count; ++j)
				{
					// If you have a skill selected
					if (toSelect[i] == skills[j].Skill
						&& skills[j].IsSelected == false)
					{
						// Only the first unselected item holding this skill is taken, so a skill
						// chosen twice uses two items; a skill with no free item is skipped.
						m_Hud.HighlightOpponentSkill(j, true);
						m_RightTurn.AddItem(toSelect[i].Stamina);
						break;
					}
				}
			}

			// Get the moves to select
			ComputerAi playerAi = (ComputerAi)m_PlayerAi;
			List<Skill> toSelectPlayer = playerAi.ChooseMoves();
			for (int i = 0; i < toSelectPlayer.Count; ++i)
			{
				// Stop when you run out of space or opponent runs out of skills
				if (m_LeftTurn.RemainingStamina == 0
					|| i >= m_PlayerAi.Skills.Count)
				{
					break;
				}

				List<CombatSkillItem> skills = m_Hud.GetPlayerSkills();
				for (int j = 0; j < skills.Count; ++j)
				{
					// If you have a skill selected
					if (toSelectPlayer[i] == skills[j].Skill
						&& skills[j].IsSelected == false)
					{
						// Same matching for the left side, using the player highlight call.
						m_Hud.HighlightPlayerSkill(j);
						m_LeftTurn.AddItem(toSelectPlayer[i].Stamina);
						break;
					}
				}
			}


		}

		//---------------------------------------------------------------------
		//---------------------------------------------------------------------
		protected override System.Collections.IEnumerator EndRound()
		{
			// The base routine runs as its own coroutine, so this one checks MatchOver without
			// waiting for it to finish.
			StartCoroutine(base.EndRound());

			if (!m_Match.MatchOver)
			{
				OnIBROver();
				yield return null;
			}
		}

		//---------------------------------------------------------------------
		protected override void CheckIbrLocks()
		{
			// Neither side confirms IBR by hand, so both locks are set before the base check.
			m_OpponentIbrLock = true;
			m_PlayerIbrLock = true;
			base.CheckIbrLocks();
		}
	}
}

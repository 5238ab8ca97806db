/*
 * Replays a networked match for a spectator by polling a remote service for each side's data
 * instead of taking input. A one-shot poll timer drives everything: ChangePollType attaches the
 * handler for the current phase and restarts the timer. Each tick asks for the first missing side,
 * left then right, and each answer or failure re-arms the timer until both sides are filled. In
 * the Init phase the two sides' dealt skills and feints are fetched into the HUD. In the Chosen
 * phase the picks each side locked in are fetched, and the turn resolves once both locks are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class SpectateCombatManager : CombatManager
	{
		private enum PollType
		{
			None,
			Init,
			Chosen,
			IBR
		}

		private List<Skill> m_LeftChosen;
		private List<Skill> m_RightChosen;
		/// <summary>
		/// Created in Initialise, so Update must not run before it.
		/// </summary>
		private Timer m_PollTimer;

		private List<Skill> m_BottomSkills;
		private List<Skill> m_BottomFeints;

		private List<Skill> m_TopSkills;
		private List<Skill> m_TopFeints;

		/// <summary>
		/// Guards OnTurnComplete so the base resolution runs once per turn; GetNewSkills clears it.
		/// </summary>
		private bool m_TurnLocked;

		private PollType m_Type;

		public SpectateCombatManager()
		{
		}

		protected override void Update()
		{
			base.Update();
			this.m_PollTimer.Update(Time.deltaTime);
		}

		private void ChangePollType(PollType type)
		{
			// Dropping old handlers first keeps a phase switch from firing the previous phase's
			// poll as well.
			this.m_PollTimer.ClearEvents();
			this.m_Type = type;
			// None and IBR attach no handler, so the timer then runs with nothing subscribed.
			switch (this.m_Type)
			{
				case PollType.Init:
					this.m_PollTimer.Complete += new Action(this.OnInitPollTimerComplete);
					break;
				case PollType.Chosen:
					this.m_PollTimer.Complete += new Action(this.OnChosenPollTimer);
					break;
			}
			this.m_PollTimer.Reset();
			this.m_PollTimer.Toggle(true);
		}

		public override void Initialise(CombatFighterManager controller)
		{
			base.Initialise(controller);
			this.m_TurnLocked = false;
			// Built disabled; the first ChangePollType call starts it.
			this.m_PollTimer = new Timer(1f);
			this.m_PollTimer.Toggle(false);
			this.m_OpponentAi = new CombatAi();
			this.m_OpponentAi.Initialise(base.m_Match.Opponent);
			this.m_PlayerAi.SetOpponent(this.m_OpponentAi);
			this.m_OpponentAi.SetOpponent(this.m_PlayerAi);
			this.StartRound();
		}

		protected override void StartTurn()
		{
			base.StartTurn();
			// Nulling all four lists makes the Init poll fetch both sides again for the new turn.
			this.m_BottomSkills = null;
			this.m_BottomFeints = null;
			this.m_TopSkills = null;
			this.m_TopFeints = null;
			this.GetNewSkills(null);
		}

		protected override void FlipCoin(Action callback = null)
		{
			// Success passes the side that attacks first, the second delegate retries the whole
			// flip with the same callback, and the third voids the match.
			MonoSingleton<Kimura>.Instance.AttackOrder(base.m_Match.Rounds.Count, delegate (bool left)
			{
				this.OnCoinFlipped(left, callback);
			}, delegate
			{
				this.FlipCoin(callback);
			}, new Action(this.MatchMadeVoid));
		}

		private void MatchMadeVoid()
		{
			this.m_Hud.HideSkills(true, false);
			// The match result is recorded for the local Player with WinType.Any before the
			// challenge is marked as quit.
			this.m_Match.SetResult(this.m_Match.Player, WinType.Any);
			MonoSingleton<Kimura>.Instance.Challenge.SetState(ChallengeState.Quit);
			CanvasSingleton<Dialogger>.Instance.CloseDialog(null);
			this.MatchOver();
		}

		private void OnCoinFlipped(bool leftFirst, Action callback)
		{
			if (leftFirst)
			{
				this.LeftAttack();
			}
			else
			{
				this.RightAttack();
			}
			// The callback, StartTurn when called from StartRound, runs through the HUD once it
			// has shown both fighters' coin states.
			this.m_Hud.ShowCoinStatus(this.m_PlayerAi.State, this.m_OpponentAi.State, callback);
		}

		protected override void StartRound()
		{
			this.m_Director.ToggleDisableableObjects(false);
			this.m_Hud.ToggleSkills(false);
			this.m_Match.ClearFighterEffects();
			this.ClearStaminaEffects();
			this.m_Match.NextRound();
			this.FlipCoin(new Action(this.StartTurn));
		}

		protected override void GetNewSkills(Action callback)
		{
			this.m_TurnLocked = false;
			this.ChangePollType(PollType.Init);
			base.GetNewSkills(callback);
		}

		private void OnInitPollTimerComplete()
		{
			this.m_PollTimer.Toggle(false);
			this.m_PollTimer.Reset();
			// Left is polled with the opponent fighter id and right with the fighter id; once both
			// lists are set, nothing is polled.
			if (this.m_BottomSkills == null)
			{
				this.PollInit(true, MonoSingleton<Kimura>.Instance.Challenge.Message.OpponentFighterId);
			}
			else if (this.m_TopSkills == null)
			{
				this.PollInit(false, MonoSingleton<Kimura>.Instance.Challenge.Message.FighterId);
			}
		}

		private void PollInit(bool isLeft, string fighterId)
		{
			MonoSingleton<Kimura>.Instance.PollInitialise(fighterId, this.m_Match.Rounds.Count, this.m_Match.TurnCount, delegate (JsonObject data)
			{
				Debug.LogWarning("Skills not  null for " + (isLeft ? "Left" : "Right"));
				if (isLeft)
				{
					// The left side feeds the player AI and the bottom lists, and the right side
					// feeds the opponent AI and the top lists.
					this.AssignSkills(this.m_PlayerAi, ref this.m_BottomSkills, ref this.m_BottomFeints, data);
				}
				else
				{
					this.AssignSkills(this.m_OpponentAi, ref this.m_TopSkills, ref this.m_TopFeints, data);
				}
				// The HUD is built only when both sides have arrived; otherwise polling restarts
				// for the side still missing.
				if (this.m_BottomSkills != null && this.m_TopSkills != null)
				{
					Debug.LogWarning("Initialising skills");
					this.m_Hud.InitialiseSkills(this.m_BottomSkills, this.m_TopSkills, this.m_BottomFeints, this.m_TopFeints, delegate
					{
						this.m_Hud.ShowSkills(true);
						this.m_Hud.ToggleSkills(true);
						this.UpdateSkills();
						this.m_Hud.ToggleTimer(true);
						this.m_Hud.ToggleLock(true);
					});
				}
				else
				{
					this.ChangePollType(PollType.Init);
				}
			}, delegate
			{
				Debug.LogError("Fail Init");
				// Re-arms only if still in the Init phase, so a late failure cannot pull the
				// manager back from a later phase.
				if (this.m_Type == PollType.Init)
				{
					this.ChangePollType(PollType.Init);
				}
			});
		}

		private void AssignSkills(CombatAi ai, ref List<Skill> skills, ref List<Skill> feints, JsonObject json)
		{
			skills = PvPSerialiser.DeserialiseInitSkills(json["skills"]);
			feints = PvPSerialiser.DeserialiseInitSkills(json["feints"]);
			// Lists keep the server order only for the Ordered draw type.
			if (ai.GetDraw() != DrawType.Ordered)
			{
				skills = this.Sort(skills);
				feints = this.Sort(feints);
			}
			// Weakness is applied from the other fighter's effects: the player AI uses the
			// opponent's, and the opponent AI uses the player's.
			ResultEffects activeEffects = this.m_Match.Player.ActiveEffects;
			if (ai == this.m_PlayerAi)
			{
				activeEffects = this.m_Match.Opponent.ActiveEffects;
			}
			ai.ApplyWeakness(skills, activeEffects);
			ai.ApplyWeakness(feints, activeEffects);
			// Only skills go to the AI; feints reach the HUD alone.
			ai.SetSkills(skills);
		}

		private void OnChosenPollTimer()
		{
			this.m_PollTimer.Toggle(false);
			this.m_PollTimer.Reset();
			if (this.m_LeftChosen == null)
			{
				this.PollChosen(true, MonoSingleton<Kimura>.Instance.Challenge.Message.OpponentFighterId);
			}
			else if (this.m_RightChosen == null)
			{
				this.PollChosen(false, MonoSingleton<Kimura>.Instance.Challenge.Message.FighterId);
			}
		}

		private void PollChosen(bool isLeft, string fighterId)
		{
			MonoSingleton<Kimura>.Instance.PollChosen(fighterId, this.m_Match.Rounds.Count, this.m_Match.TurnCount, delegate (JsonObject data)
			{
				if (isLeft)
				{
					this.m_LeftChosen = PvPSerialiser.DeserialiseChosenSkills(data, this.m_Hud, true);
					this.SetChosenSkills(isLeft, this.m_LeftChosen);
					// The turn takes the HUD cards after SetChosenSkills has highlighted them.
					this.m_LeftTurn.SetSkills(this.m_Hud.GetSkills(isLeft));
					this.m_LeftLock = true;
				}
				else
				{
					this.m_RightChosen = PvPSerialiser.DeserialiseChosenSkills(data, this.m_Hud, false);
					this.SetChosenSkills(isLeft, this.m_RightChosen);
					this.m_RightTurn.SetSkills(this.m_Hud.GetSkills(isLeft));
					this.m_RightLock = true;
				}
				// CheckLocks polls again for the other side if it has not locked yet.
				this.CheckLocks();
			}, delegate
			{
				Debug.LogError("Fail Init");
				if (this.m_Type == PollType.Chosen)
				{
					this.ChangePollType(PollType.Chosen);
				}
			});
		}

		protected override void CheckLocks()
		{
			// Polling continues while either side is unlocked, and the base check runs either way.
			if (!this.m_LeftLock || !this.m_RightLock)
			{
				this.ChangePollType(PollType.Chosen);
			}
			base.CheckLocks();
		}

		protected override void IBRHack()
		{
			// Both IBR locks are forced on, so the base check never waits for spectator input.
			this.m_PlayerIbrLock = true;
			this.m_OpponentIbrLock = true;
			this.CheckIbrLocks();
		}

		protected override void CheckIbrLocks()
		{
			this.m_OpponentIbrLock = true;
			this.m_PlayerIbrLock = true;
			base.CheckIbrLocks();
		}

		protected override void OnTurnComplete()
		{
			// A turn resolves only with both locks set and only on its first completion.
			if (this.m_LeftLock && this.m_RightLock && !this.m_TurnLocked)
			{
				this.m_TurnLocked = true;
				base.OnTurnComplete();
			}
			else
			{
				this.ChangePollType(PollType.Chosen);
			}
		}

		protected override void EndMatch()
		{
			this.m_PollTimer.Toggle(false);
			this.ChangePollType(PollType.None);
			base.EndMatch();
		}

		public override void OnLockPressed()
		{
			this.m_Hud.ToggleLock(false);
			// Clearing both picks makes the Chosen poll start again from the left side.
			this.m_LeftChosen = null;
			this.m_RightChosen = null;
			this.ChangePollType(PollType.Chosen);
		}

		private void SetChosenSkills(bool isLeft, List<Skill> chosen)
		{
			// Nothing is highlighted when a side returned no picks.
			if (chosen == null)
			{
				return;
			}
			// Each chosen skill marks the first matching unselected HUD card and adds its stamina to
			// that side's turn.
			for (int i = 0; i < chosen.Count; i++)
			{
				List<CombatSkillItem> skills = this.m_Hud.GetSkills(isLeft);
				for (int j = 0; j < skills.Count; j++)
				{
					if (chosen[i] == skills[j].Skill && !skills[j].IsSelected)
					{
						if (isLeft)
						{
							this.m_Hud.HighlightPlayerSkill(j);
							this.m_LeftTurn.AddItem(chosen[i].Stamina);
						}
						else
						{
							this.m_Hud.HighlightOpponentSkill(j, true);
							this.m_RightTurn.AddItem(chosen[i].Stamina);
						}
						break;
					}
				}
			}
		}
	}
}

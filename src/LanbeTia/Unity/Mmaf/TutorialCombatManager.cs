/*
 * Runs scripted offline tutorial fights against a computer opponent. Each turn StartTurn picks how
 * long the opponent waits, deals skills, and after a short delay TurnStarted opens the HUD and
 * starts the turn and wait timers. The opponent locks in when the wait timer ends or shortly after
 * the player locks. OnTurnComplete then has the computer choose its moves, highlights them on the
 * HUD, and resolves the turn. Subclasses change the tutorial prompts and analytics through the
 * virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TutorialCombatManager : CombatManager
	{
		protected const float WaitTime = 1f;

		/// <summary>
		/// Net count of cards the player has selected: raised on each select, lowered on each
		/// deselect.
		/// </summary>
		protected int m_SkillsSelected;
		protected Timer m_WaitTimer;

		public TutorialCombatManager()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			// When this timer finishes, the opponent locks in; it stays off until TurnStarted.
			this.m_WaitTimer = new Timer(new Action(this.UpdateAiLock));
			this.m_WaitTimer.Toggle(false);
			this.m_WaitTimer.Reset();
			this.m_SkillsSelected = 0;
		}

		public override void Initialise(CombatFighterManager controller)
		{
			base.Initialise(controller);
			// SetOpponentSkills later casts this AI to ComputerAi, so any other type would throw
			// InvalidCastException there.
			this.m_OpponentAi = Singleton<Data>.Instance.Combat.CreateComputerAi(this.m_Match.Difficulty, this.m_Match.Opponent, this.m_Info.Style);
			this.m_PlayerAi.SetPosition(this.m_Info.PlayerPos);
			this.m_OpponentAi.SetPosition(this.m_Info.OpponentPos);
			this.m_PlayerAi.SetOpponent(this.m_OpponentAi);
			this.m_OpponentAi.SetOpponent(this.m_PlayerAi);
			this.m_PlayerAi.SetDraw(this.m_Info.PlayerDrawType);
			this.m_OpponentAi.SetDraw(this.m_Info.OpponentDrawType);
			this.StartRound();
		}

		protected virtual void TurnStarted()
		{
			this.m_Hud.ShowSkills(true);
			this.m_Hud.ToggleSkills(true);
			this.UpdateSkills();
			this.m_TurnTimer.Reset();
			this.m_TurnTimer.Toggle(true);
			this.m_Hud.ToggleTimer(true);
			this.m_Hud.ToggleLock(true);
			this.m_WaitTimer.Toggle(true);
		}

		/// <summary>
		/// The base rule always allows the lock; subclasses can block it.
		/// </summary>
		protected virtual bool TutorialLockPressed()
		{
			return true;
		}

		protected override void Update()
		{
			base.Update();
			this.m_WaitTimer.Update(Time.deltaTime);
		}

		protected override void GetNewSkills(Action callback)
		{
			// GetSkills and the base both receive the same callback.
			this.GetSkills(callback);
			base.GetNewSkills(callback);
		}

		public override void OnLockPressed()
		{
			bool allowed = this.TutorialLockPressed();
			if (allowed)
			{
				this.SendTurnAnalytics();
				base.OnLockPressed();
				// The check only acts while the opponent has not locked: with more than 2 seconds
				// left, the opponent locks 0.5 seconds after the player; otherwise it locks at
				// once.
				if (this.m_WaitTimer.IsEnabled)
				{
					if (this.m_TurnTimer.GetTimeLeft() > 2f)
					{
						this.m_WaitTimer.Toggle(false);
						this.m_WaitTimer.Reset();
						this.WaitFor(0.5f, new Action(this.UpdateAiLock));
					}
					else
					{
						this.UpdateAiLock();
					}
				}
			}
		}

		private void UpdateAiLock()
		{
			PrefabSingleton<SFXManager>.Instance.Lock();
			this.m_WaitTimer.Toggle(false);
			this.m_WaitTimer.Reset();
			this.m_RightLock = true;
			this.CheckLocks();
		}

		protected override void StartTurn()
		{
			base.StartTurn();
			this.m_WaitTimer.Reset();
			// The default wait is a random value between 3 and 7; a ThoughtfulAi replaces it with
			// TimerPercent × 20, e.g. 0.25 gives 5 seconds.
			float waitTime = Utilities.GetRandom(3, 7);
			ThoughtfulAi ai = this.OpponentAi as ThoughtfulAi;
			if (ai != null)
			{
				float timerPercent = ai.TimerPercent;
				waitTime = timerPercent * 20f;
			}
			this.m_WaitTimer.Initialise(waitTime);
			Action callback = delegate
			{
				// TurnStarted runs 0.1 seconds after the new skills are ready.
				this.WaitFor(0.1f, delegate
				{
					this.TurnStarted();
				});
			};
			this.GetNewSkills(callback);
		}

		protected override void OnTurnComplete()
		{
			// The player's turn is filled before SetOpponentSkills, which reads the left turn's
			// chosen skills.
			List<CombatSkillItem> playerSkills = this.m_Hud.GetPlayerSkills();
			this.m_LeftTurn.SetSkills(playerSkills);
			this.SetOpponentSkills();
			this.m_RightTurn.SetSkills(this.m_Hud.GetOpponentSkills());
			base.OnTurnComplete();
		}

		private void SetOpponentSkills()
		{
			List<Skill> playerChosen = new List<Skill>();
			for (int i = 0; i < this.m_LeftTurn.ChosenSkills.Count; i++)
			{
				playerChosen.Add(this.m_LeftTurn.ChosenSkills[i].Skill);
			}
			// The player's picks are stored on the player AI before the computer chooses its
			// moves.
			this.m_PlayerAi.SetChosen(playerChosen);
			ComputerAi computerAi = (ComputerAi)this.m_OpponentAi;
			List<Skill> list = computerAi.ChooseMoves();
			for (int i = 0; i < list.Count; i++)
			{
				// Choosing stops when the right turn has no stamina left or the move index reaches
				// the opponent AI's skill count.
				if (this.m_RightTurn.RemainingStamina == 0 || i >= this.m_OpponentAi.Skills.Count)
				{
					break;
				}
				List<CombatSkillItem> opponentSkills = this.m_Hud.GetOpponentSkills();
				for (int j = 0; j < opponentSkills.Count; j++)
				{
					// A move with no unselected matching card is skipped.
					if (list[i] == opponentSkills[j].Skill && !opponentSkills[j].IsSelected)
					{
						this.m_Hud.HighlightOpponentSkill(j, true);
						this.m_RightTurn.AddItem(list[i].Stamina);
						break;
					}
				}
			}
		}

		protected virtual void SendTurnAnalytics()
		{
		}

		protected override void OnSkillSelected(CombatSkillItem skill)
		{
			this.m_Hud.ToggleLock(true);
			// The selection only changes while the player is unlocked, but the lock button is
			// re-enabled either way.
			if (!this.m_LeftLock)
			{
				// The id is chosen before toggling, so the gain argument is true when a card is
				// being deselected.
				string fxId = this.GetFxId(skill, skill.IsSelected);
				PrefabSingleton<TutorialManager>.Instance.PlayFx(fxId, true);
				if (skill.IsSelected)
				{
					skill.ToggleSelected(false, true);
					this.m_LeftTurn.RemoveItem(skill);
					this.m_SkillsSelected--;
				}
				else
				{
					skill.ToggleSelected(true, true);
					this.m_LeftTurn.AddItem(skill);
					this.m_SkillsSelected++;
				}
			}
			if (!this.m_LeftLock)
			{
				this.UpdateSkills();
				this.m_Hud.UpdatePlayerPanel(this.m_Match.Player.Health, this.m_LeftTurn);
			}
		}

		protected override void IBRHack()
		{
			// Both IBR locks are forced on, so the base check never waits for player input.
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

		private string GetFxId(CombatSkillItem skill, bool gain)
		{
			List<CombatSkillItem> playerSkills = this.m_Hud.GetPlayerSkills();
			int index = playerSkills.FindIndex(delegate (CombatSkillItem s)
			{
				return s == skill;
			});
			// Only the first three player cards have effects, e.g. deselecting the card at index 1
			// gives "tfx21"; any other card, or one not found (index -1), gives an empty id.
			switch (index)
			{
				case 0:
					return gain ? "tfx20" : "tfx23";
				case 1:
					return gain ? "tfx21" : "tfx24";
				case 2:
					return gain ? "tfx22" : "tfx25";
				default:
					return string.Empty;
			}
		}

		protected override void MoveImpact(CruncherResult result)
		{
			base.MoveImpact(result);
			// A hit that deals defence damage plays one of two effects, depending on whether the
			// player was attacking.
			if (result.GetDefenseDamage() > 0)
			{
				if (result.PlayerIsOffence)
				{
					PrefabSingleton<TutorialManager>.Instance.PlayFx("tfx27", true);
				}
				else
				{
					PrefabSingleton<TutorialManager>.Instance.PlayFx("tfx26", true);
				}
			}
		}
	}
}

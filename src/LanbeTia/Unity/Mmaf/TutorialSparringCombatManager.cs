/*
 * Second tutorial fight: the turn timer is stopped each turn, and the first five turns show guided
 * prompts, with an extra hand step on turn two for boxing. When a tutorial event shows the "hand9"
 * prompt, holding the first player card selects it once. Before each turn resolves, results are
 * forced to be random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TutorialSparringCombatManager : TutorialCombatManager
	{
		public TutorialSparringCombatManager()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_WaitTimer.Initialise(1f);
		}

		public override void Initialise(CombatFighterManager controller)
		{
			base.Initialise(controller);
			this.m_Hud.ToggleTimer(false);
		}

		protected override void StartRound()
		{
			Singleton<MMAFAnalytics>.Instance.Tutorial("fight2:start", false);
			this.m_Director.ToggleDisableableObjects(false);
			this.m_Hud.ToggleSkills(false);
			this.m_Hud.ToggleObjectives(true);
			this.m_Match.ClearFighterEffects();
			this.ClearStaminaEffects();
			this.m_Controller.ResetFighterPositions(this.m_PlayerAi.Position, this.m_OpponentAi.Position);
			this.m_Match.NextRound();
			this.FlipCoin(new Action(this.StartTurn));
		}

		/// <summary>
		/// The turn timer stops right after the base starts it, so turns have no time limit.
		/// </summary>
		protected override void TurnStarted()
		{
			base.TurnStarted();
			this.m_TurnTimer.Toggle(false);
			if (this.m_Match.TurnCount <= 5)
			{
				PrefabSingleton<TutorialManager>.Instance.SetHandsClosed(delegate
				{
					Discipline discipline = Singleton<TrainingInfo>.Instance.Session.Discipline.Type;
					// Only boxing on turn 2 chains hand4 after hand2; every other case shows hand4
					// directly.
					if (this.m_Match.TurnCount == 2 && discipline == Discipline.Boxing)
					{
						PrefabSingleton<TutorialManager>.Instance.SetHandsClosed(delegate
						{
							PrefabSingleton<TutorialManager>.Instance.Hand("hand4", null, new string[0]);
						}, true);
						PrefabSingleton<TutorialManager>.Instance.Hand("hand2", null, new string[0]);
					}
					else
					{
						PrefabSingleton<TutorialManager>.Instance.SetHandsClosed(null, true);
						PrefabSingleton<TutorialManager>.Instance.Hand("hand4", null, new string[0]);
					}
				}, false);
				TutorialDialog dialog = PrefabSingleton<TutorialManager>.Instance.Event(true, null, null);
				List<string> handIds = dialog.GetHandIds();
				if (handIds.Contains("hand9"))
				{
					// Assumes the player has at least one card, since index 0 is read directly.
					CombatSkillItem firstSkill = this.m_Hud.GetPlayerSkills()[0];
					firstSkill.HeldDown += new Action<CombatSkillItem>(this.SkillHeld);
				}
				if (this.m_Match.TurnCount == 4)
				{
					// Fills the turn 4 dialog text with the secondary effect name of the first
					// opponent card that has one; with no such card, the text is left as it is.
					CombatSkillItem secondarySkill = this.m_Hud.GetOpponentSkills().Find(delegate (CombatSkillItem s)
					{
						return s.Skill.HasSecondary();
					});
					if (secondarySkill != null)
					{
						SecondaryEffect secondary = secondarySkill.Skill.Secondary;
						dialog.UpdateText(new object[]
						{
							secondary.Name
						});
					}
				}
			}
		}

		private void SkillHeld(CombatSkillItem skill)
		{
			// Unsubscribing first makes each subscription select the card only once.
			skill.HeldDown -= new Action<CombatSkillItem>(this.SkillHeld);
			PrefabSingleton<TutorialManager>.Instance.CloseHands();
			this.OnSkillSelected(skill);
		}

		protected override void OnTurnComplete()
		{
			// A static flag, so it applies to every Cruncher use, not only this manager's.
			Cruncher.ForceRandom = true;
			base.OnTurnComplete();
		}

		protected override void SendTurnAnalytics()
		{
			// Sends the turn number in the event name, e.g. "fight2LockIn:3".
			Singleton<MMAFAnalytics>.Instance.Tutorial("fight2LockIn:" + this.m_Match.TurnCount, false);
		}
	}
}

/*
 * First tutorial fight: the turn timer is stopped each turn, and the first five turns walk the
 * player through guided hand prompts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TutorialIntroCombatManager : TutorialCombatManager
	{
		public TutorialIntroCombatManager()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			// StartTurn in the base replaces this wait with its own value each turn.
			this.m_WaitTimer.Initialise(1f);
			MonoSingleton<SceneController>.Instance.Environment.DisableMenOnLoad = false;
		}

		public override void Initialise(CombatFighterManager controller)
		{
			base.Initialise(controller);
			this.m_Hud.ToggleTimer(false);
		}

		/// <summary>
		/// Replaces the base round start rather than extending it, adding the objectives panel and
		/// a reset of fighter positions.
		/// </summary>
		protected override void StartRound()
		{
			Singleton<MMAFAnalytics>.Instance.Tutorial("fight1:start", false);
			this.m_Director.ToggleDisableableObjects(false);
			this.m_Hud.ToggleSkills(false);
			this.m_Hud.ToggleObjectives(true);
			this.m_Match.ClearFighterEffects();
			this.ClearStaminaEffects();
			this.m_Controller.ResetFighterPositions(this.m_PlayerAi.Position, this.m_OpponentAi.Position);
			this.m_Match.NextRound();
			this.FlipCoin(new Action(this.StartTurn));
		}

		protected override void TurnStarted()
		{
			base.TurnStarted();
			// The base started the turn timer; stopping it here leaves the turn without a time
			// limit.
			this.m_TurnTimer.Toggle(false);
			if (this.m_Match.TurnCount <= 5)
			{
				// The delegate runs the per-turn prompts: a card dialog on turn 1, hand2 followed
				// by hand4 on turn 3, and hand4 on turns 2, 4 and 5.
				PrefabSingleton<TutorialManager>.Instance.SetHandsClosed(delegate
				{
					if (this.m_Match.TurnCount == 1)
					{
						TutorialCardDialog dialog = CanvasSingleton<Dialogger>.Instance.TutorialCard();
						// Closing the card dialog fires the next tutorial event.
						dialog.Closed += delegate
						{
							PrefabSingleton<TutorialManager>.Instance.Event(true, null, null);
						};
					}
					if (this.m_Match.TurnCount == 3)
					{
						PrefabSingleton<TutorialManager>.Instance.SetHandsClosed(delegate
						{
							PrefabSingleton<TutorialManager>.Instance.Hand("hand4", null, new string[0]);
						}, true);
						PrefabSingleton<TutorialManager>.Instance.Hand("hand2", null, new string[0]);
					}
					if (this.m_Match.TurnCount == 2 || this.m_Match.TurnCount >= 4)
					{
						PrefabSingleton<TutorialManager>.Instance.Hand("hand4", null, new string[0]);
					}
					if (this.m_Match.TurnCount != 3)
					{
						PrefabSingleton<TutorialManager>.Instance.SetHandsClosed(null, true);
					}
				}, false);
				PrefabSingleton<TutorialManager>.Instance.Event(true, null, null);
			}
		}

		protected override void SendTurnAnalytics()
		{
			Singleton<MMAFAnalytics>.Instance.Tutorial("fight1LockIn:" + this.m_Match.TurnCount, false);
		}

		public override void OnLockPressed()
		{
			// On turn 1 the lock, with its analytics and opponent timing, waits until the collide
			// dialog closes.
			if (this.m_Match.TurnCount == 1)
			{
				TutorialCollideDialog dialog = CanvasSingleton<Dialogger>.Instance.TutorialCollide();
				dialog.Closed += delegate
				{
					base.OnLockPressed();
				};
			}
			else
			{
				base.OnLockPressed();
			}
		}
	}
}

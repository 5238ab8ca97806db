/*
 * Shows a gate reward with an animated title and hides the HUD while open. Five seconds after
 * Begin it dismisses itself through the primary button, and Close brings the HUD back.
 */
using System;
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class GateRewardDialog : Dialog
	{
		private AnimationEffect m_FxTitle;

		public GateRewardDialog()
		{
		}

		public override void Begin()
		{
			base.Begin();
			MonoSingleton<SceneController>.Instance.ToggleHud(false);
			// Passes the primary button's own event data, so the automatic dismissal goes through
			// the same handler as a press.
			this.WaitFor(5f, () => this.OnBtnPrimary(this.m_BtnPrimary.EventData));
		}

		public override void Close()
		{
			MonoSingleton<SceneController>.Instance.ToggleHud(true);
			base.Close();
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_FxTitle = this.m_RectRoot.FindComponent<AnimationEffect>("FxTitle");
			this.m_BtnPrimary = this.m_RectRoot.FindComponent<RectButton>("BtnPrimary");
		}

		public void OnTitleEnter()
		{
			this.m_FxTitle.Transition(TransitionType.Enter, TransitionDirection.Forward, null);
		}

		public void OnTitleExit()
		{
			this.m_FxTitle.Transition(TransitionType.Exit, TransitionDirection.Forward, null);
		}

		public override void Transition(TransitionType type, TransitionDirection direction, Action callback = null)
		{
			// The Task gets a count of 2 and the caller's callback. The base transition supplies
			// one Increment. On Exit the title's exit effect supplies the second; on Enter the
			// second is given straight away, so the title effect only takes part on Exit.
			Task task = new Task(2, callback, null, null);
			base.Transition(type, direction, new Action(task.Increment));
			if (type == TransitionType.Exit)
			{
				this.m_FxTitle.Transition(TransitionType.Exit, TransitionDirection.Forward, new Action(task.Increment));
			}
			else
			{
				task.Increment();
			}
		}
	}
}

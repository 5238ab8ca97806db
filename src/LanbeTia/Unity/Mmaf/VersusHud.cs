/*
 * HUD for the versus screen that connects the panel's ToCombat and GoBack events to scene changes.
 * It disables server messages and toasts, and begins and transitions the panel together with its
 * own screen.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
	public class VersusHud : HudController
	{
		protected VersusPanel m_VersusPanel;
	
		protected override bool HandleServerMessages { get { return false; } }
		protected override bool AllowToast { get { return false; } }
		

		protected override void Awake()
		{
			base.Awake();

			m_VersusPanel = GetComponentInChildren<VersusPanel>();
			m_VersusPanel.ToCombat += GoToCombat;
			m_VersusPanel.GoBack += LeaveScreen;
		}
		
		public override void BeginHud()
		{
			base.BeginHud();
			BeginScreen(true, OnScreenBegun);
		}

		protected override void BeginScreen(bool enableInput = true, Action callback = null)
		{
			// The task is built with 3, matching the three calls below that receive
			// task.Increment: the base screen, the player setup and the panel's show.
			var task = new Task(3, callback);
			
			base.BeginScreen(enableInput, task.Increment);
			m_VersusPanel.InitialisePlayer(task.Increment);
			m_VersusPanel.Show(GetEntranceDirection(), task.Increment);
		}

		protected virtual void OnScreenBegun() { }

		public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
		{
			var task = new Task(2, callback);

			base.Transition(type, direction, task.Increment);
			m_VersusPanel.Transition(type, direction, task.Increment);
		}

		protected override void GoToPrevious()
		{
			// Back goes through the panel, so the GoBack event leads to LeaveScreen in the same
			// way as the on-screen button.
			m_VersusPanel.OnBtnBack(null);
		}

		protected virtual void GoToCombat()
		{
			// Loads the arena scene from CombatInfo and then opens CombatHud moving forward.
			ToEnvironment(Singleton<CombatInfo>.Instance.ArenaScene, TransitionDirection.Backward, () => ToScreen<CombatHud>(direction: TransitionDirection.Forward), true);
		}

		
		public void OnBtnContinue(Interaction eventData)
		{
			GoToCombat();
		}
	}
}

/*
 * Tutorial tap minigame with a fixed 10 taps and no timeout loss: the first tap closes the current
 * dialog and advances the tutorial, and the win advances it again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TutorialKOCombatMinigame : CombatMinigameTest1
	{
		private bool m_Skipped = true;
		
		protected override void Awake()
		{
			base.Awake();
			
			// Overrides the serialized values after base.Awake, so healthMissing adds no taps.
			m_BaseTaps = 10;
			m_ExtraTaps = 0;
		}
		
		public override void Initialise (Action<bool> callback, float healthMissing, ExtraMoveInfo info)
		{
			base.Initialise(callback, healthMissing, info);
		}
		
		protected override void OnTimerComplete()
		{
		}
		
		protected override void IncreaseValue ()
		{
			base.IncreaseValue();
			
			if(m_CurrentValue == 1f)
			{
				Dialogger.Instance.CloseDialog(() =>
				{
					// Wait until after transition to check current value
					if(m_CurrentValue == 1f)
					{
						GameState.User.Tutorial.IncreaseEventIndex();
						Dialogger.Instance.TutorialEvent(null, null, null, false);
						m_Skipped = false;
					}
					
					MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
				});
			}
			
			if(m_State == State.Win)
			{
				Dialogger.Instance.CloseDialog(() =>
				{
					GameState.User.Tutorial.IncreaseEventIndex();
					
					// If more taps arrived before the first-tap dialog closed, m_CurrentValue was
					// no longer 1, that step was skipped, and the index advances twice here to
					// catch up.
					if(m_Skipped)
					{
						GameState.User.Tutorial.IncreaseEventIndex();
					}
					
					Dialogger.Instance.TutorialEvent(null, null, null, false);
				});
			}
		}
	}
}

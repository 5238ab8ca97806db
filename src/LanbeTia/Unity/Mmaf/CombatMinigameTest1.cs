/*
 * Tap-count minigame: each press while in progress and while the timer is enabled adds one, the
 * fill scales with progress, and reaching m_MaxValue stops the timer and completes as a win.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class CombatMinigameTest1 : CombatMinigame
	{
		[SerializeField] protected int m_BaseTaps;
		[SerializeField] protected int m_ExtraTaps;
		
		protected RectTransform m_RectFill;
		
		protected override void Awake()
		{
			base.Awake();
			
			m_RectFill = transform.FindRect("BtnPrimary/Area/ImgFill");
		}

		public override void Initialise(Action<bool> callback, float healthMissing, ExtraMoveInfo info)
		{
			base.Initialise (callback, healthMissing, info);
			
			// Example: m_BaseTaps 10, m_ExtraTaps 2 and healthMissing 37 give 10 + 3*2 = 16 taps;
			// the floor of 1 keeps IncreaseValue from dividing by zero.
			var extraTaps = ((int)(healthMissing / 10f)) * m_ExtraTaps;
			
			m_MaxValue = Mathf.Max(m_BaseTaps + extraTaps, 1);
			
			m_Timer.Toggle(true);
			
			m_RectFill.localScale = Vector3.zero;
		}
		
		protected override void IncreaseValue ()
		{
			base.IncreaseValue ();
			
			var increase = m_CurrentValue / m_MaxValue;
			m_RectFill.localScale = Vector3.one * increase;
			
			if(m_State == State.Win)
			{
				m_Timer.Toggle(false);
				Complete();
			}
		}
		
		public void BtnPressed(Interaction eventData)
		{
			if(m_State == State.InProgress && m_Timer.IsEnabled)
			{
				IncreaseValue();
			}
		}
	}
}

/*
 * Tap-to-fill minigame: each press raises the count and scales a fill image by progress, and
 * reaching the tap target before the timer expires completes the round as a win.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CombatMinigameTest1 : CombatMinigame
{
	// Inspector
	[SerializeField] protected int m_BaseTaps;
	[SerializeField] protected int m_ExtraTaps;

	// Prot
	protected RectTransform m_RectFill;

	// New
	protected override void Awake()
	{
		base.Awake();
		m_RectFill = transform.FindRect("BtnPrimary/Area/ImgFill");
	}

	public override void Initialise(Action<bool> callback, float healthMissing, ExtraMoveInfo info)
	{
		base.Initialise(callback, healthMissing, info);

		// Increase taps needed based on health
		int increaseAmount = ((int) (healthMissing / 10f)) * m_ExtraTaps;

		// Taps needed grow by m_ExtraTaps for every full 10 points of missing health, never below
		// 1; base 10, extra 2 and 25 missing give 14.
		m_MaxValue = MathsExtensions.Max(m_BaseTaps + increaseAmount, 1);

		m_Timer.Toggle(true);
		m_RectFill.localScale = Vector3.zero;
	}

	protected override void IncreaseValue()
	{
		base.IncreaseValue();

		float t = m_CurrentValue / m_MaxValue;

		// At 7 of 14 taps the fill is drawn at half scale.
		m_RectFill.localScale = Vector3.one * t;

		if(m_State == State.Win)
		{
			m_Timer.Toggle(false);
			Complete();
		}
	}

	// EVENTS
	public void BtnPressed(Interaction eventData)
	{
		// Presses are ignored once the round is decided or while the timer is switched off.
		if(m_State == State.InProgress && m_Timer.IsEnabled)
		{
			IncreaseValue();
		}
	}
}

/*
 * Replays a bag-hitting animation on a five-second loop. Initialise fires the Play trigger, sets a
 * random Type and enables the timer. When the timer completes, its handler stops and resets it,
 * then calls Initialise again to restart the cycle.
 */
#region Using Statements
using UnityEngine;
using System;
#endregion

public class BagPlebController : PlebController
{
	#region Member Variables
	private Timer m_Timer;
	#endregion

	#region Monobehaviour Functions
	protected override void Awake()
	{
		base.Awake();

		m_Timer = new Timer(5.0f, OnTimerComplete);
	}

	private void Update()
	{
		m_Timer.Update(Time.deltaTime);
	}
    #endregion

    #region Library Functions
    public override void Initialise(int value)
    {
		m_Animator.SetTrigger("Play");
		m_Animator.SetInteger("Type", Utilities.GetRandom(1, 4));

		m_Timer.Toggle(true);
	}
    #endregion

    #region Member Functions
    private void OnTimerComplete()
	{
		m_Timer.Toggle(false);
		m_Timer.Reset();

		Initialise(0);
	}
	#endregion
}

/*
 * Alternates a focus-pad pleb between start positions 1 and 2 every five seconds. Initialise
 * stores the position, sets State to 0 and starts the timer. Each timer completion flips the
 * position and calls Play, which applies it with the Play trigger and restarts the timer.
 */
#region Using Statements
using UnityEngine;
#endregion

public class FocusPlebController : PlebController
{
    #region Member Variables
    [SerializeField]
    private bool m_IsCoach;

	private Timer m_Timer;
	private int m_StartPos;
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
    public override void Initialise(int startPos)
    {
		m_StartPos = startPos;

		m_Animator.SetInteger("State", 0);
		m_Animator.SetBool("IsCoach", m_IsCoach);

		m_Timer.Toggle(true);
	}
    #endregion

    #region Member Functions
    private void Play()
    {
		m_Animator.SetInteger("State", m_StartPos);
		m_Animator.SetBool("IsCoach", m_IsCoach);
		m_Animator.SetTrigger("Play");

		m_Timer.Toggle(true);
	}

	private void OnTimerComplete()
	{
		m_Timer.Toggle(false);
		m_Timer.Reset();

		// Any value other than 1 becomes 1, so starting from 0 the sequence runs 1, 2, 1.
		if (m_StartPos == 1)
			m_StartPos = 2;
		else
			m_StartPos = 1;

		Play();
	}
	#endregion
}

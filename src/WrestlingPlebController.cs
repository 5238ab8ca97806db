/*
 * Loops a wrestling pleb's animation. Initialise fires Play with Type set to the start position
 * and Success taken from the inspector flag, then starts a ten-second timer. On completion the
 * timer is stopped and reset, the position flips between 1 and 2, and Initialise runs again.
 */
#region Using Statements
using System;
using UnityEngine;
#endregion

public class WrestlingPlebController : PlebController
{
    #region Inspector Variables
    [SerializeField]
    private bool m_IsWinner;
    #endregion

    #region Member Variables
    private Timer m_Timer;
    private int m_StartPos;
    #endregion

    #region Monobehaviour Functions
    protected override void Awake()
    {
        base.Awake();

        m_Timer = new Timer(10.0f, OnTimerComplete);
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

        m_Animator.SetTrigger("Play");
        m_Animator.SetInteger("Type", startPos);
        // The inspector flag chooses which pleb of a pair plays the success side.
        m_Animator.SetBool("Success", m_IsWinner);

        m_Timer.Toggle(true);
    }
    #endregion

    #region Member Functions
    private void OnTimerComplete()
    {
        m_Timer.Toggle(false);
        m_Timer.Reset();

        if (m_StartPos == 1)
            m_StartPos = 2;
        else
            m_StartPos = 1;

        Initialise(m_StartPos);
    }
    #endregion
}

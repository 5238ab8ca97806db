/*
 * Moves a match-colours pair through shared states. Initialise picks a random starting State for
 * both animators. Success and fail fire Increase or Decrease on both animators, unless this
 * animator is already in a state tagged End or Start, and call back after half a second.
 */
#region Using Statements
using UnityEngine;
using System;
#endregion

public class JuJitsuMCController : MinigameFighterController
{
    #region Library Functions
    public override void Initialise(Animator otherAnimator, bool isObject = true)
    {
        base.Initialise(otherAnimator, isObject);

        int state = Utilities.GetRandom(0, 2);

        SetState(state);
        m_OtherAnimator.SetInteger("State", state);
    }

    public override void PlaySuccess(Action callback)
    {
        StopAllCoroutines();

        // Only layer 0 of this fighter's animator is checked, and the partner follows the same
        // decision.
        bool end = m_Animator.GetCurrentAnimatorStateInfo(0).IsTag("End");

        if (!end)
        {
            m_Animator.SetTrigger("Increase");
            m_OtherAnimator.SetTrigger("Increase");
        }

        // The callback fires after 0.5 seconds whether or not a trigger was set.
        this.WaitFor(0.5f, () =>
        {
            callback.AttemptInvoke();
        });
    }

    public override void PlayFail(Action callback)
    {
        StopAllCoroutines();

        bool start = m_Animator.GetCurrentAnimatorStateInfo(0).IsTag("Start");

        if (!start)
        {
            m_Animator.SetTrigger("Decrease");
            m_OtherAnimator.SetTrigger("Decrease");
        }

        this.WaitFor(0.5f, () =>
        {
            callback.AttemptInvoke();
        });
    }
    #endregion
}

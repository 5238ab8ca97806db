/*
 * Match-colours variant that steps both animators together. Initialise gives them the same random
 * starting State. Success fires Increase and failure fires Decrease on each animator, and the
 * callback runs after WaitTime.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LanbeTia.Unity.Mmaf
{
    public class JuJitsuMCController : MinigameFighterController
    {
        public override void Initialise(Animator otherAnimator, bool isObject = true)
        {
            base.Initialise(otherAnimator, isObject);
            var state = Utilities.GetRandom(0, 2);

            SetState(state);
            m_OtherAnimator.SetInteger("State", state);
        }

        public override void PlaySuccess(Action callback)
        {
            StopAllCoroutines();
            // Success leaves both animators alone when the current state is tagged End, and
            // failure does the same when it is tagged Start, so stepping stops at either end.
            var isStart = m_Animator.GetCurrentAnimatorStateInfo(0).IsTag("End");

            if (!isStart)
            {
                m_Animator.SetTrigger("Increase");
                m_OtherAnimator.SetTrigger("Increase");
            }

            this.WaitFor(WaitTime, () =>
            {
                callback.AttemptInvoke();
            });
        }

        public override void PlayFail(Action callback)
        {
            StopAllCoroutines();
            var isStart = m_Animator.GetCurrentAnimatorStateInfo(0).IsTag("Start");
            if (!isStart)
            {
                m_Animator.SetTrigger("Decrease");
                m_OtherAnimator.SetTrigger("Decrease");
            }

            this.WaitFor(WaitTime, () =>
            {
                callback.AttemptInvoke();
            });
        }
    }
}

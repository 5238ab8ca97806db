/*
 * After equipment loads, cycles an idle fighter through random idle types, with no repeats until
 * all five have played. BeginIdling resets type to 0 and schedules PlayNewIdle 5 to 10 seconds
 * later. PlayNewIdle triggers a type drawn from the remaining pool. A coroutine then waits for the
 * clip's length before calling BeginIdling again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class IdleFighterController : FighterController
    {
        protected virtual List<int> Types { get { return new List<int> { 1, 2, 3, 4, 5 }; } }
        protected override AnimatorType ForcedAnimator { get { return AnimatorType.ScreenIdle; } }

        private List<int> m_Types = new List<int>();

        protected override void LoadEquipment(CustomiseState equipment, System.Action callback)
        {
            base.LoadEquipment(equipment, () =>
            {
                // The caller's callback runs before idling starts.
                callback.AttemptInvoke();
                BeginIdling();
            });
        }

        protected void BeginIdling()
        {
            ResetAnimation();
            this.WaitFor(Utilities.GetRandom(5f, 10f), PlayNewIdle);
        }

        private void PlayNewIdle()
        {
            if (m_Animator != null)
            {
                if (m_Types.Count == 0)
                {
                    m_Types = Types.Clone();
                }

                var type = m_Types.GetRandom();
                m_Types.Remove(type);
                // Stops any earlier OnAnimationFinished so only one return-to-idle wait is
                // pending.
                StopAllCoroutines();
                m_Animator.SetInteger("type", type);
                m_Animator.SetTrigger("idle");
                StartCoroutine(OnAnimationFinished());
            }
            else
            {
                // Without an animator the loop is rescheduled rather than dropped.
                BeginIdling();
            }
        }

        public override void ResetAnimation()
        {
            if (m_Animator != null)
            {
                m_Animator.ResetTrigger("idle");
                m_Animator.SetInteger("type", 0);
            }
        }

        private IEnumerator OnAnimationFinished()
        {
            // Lets the animator process the trigger before the current state's length is read.
            yield return new WaitForEndOfFrame();
            var info = m_Animator.GetCurrentAnimatorStateInfo(0);
            var time = info.length;
            yield return new WaitForSeconds(time);
            BeginIdling();
        }
    }
}

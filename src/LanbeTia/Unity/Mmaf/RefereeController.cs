/*
 * Sets referee animation states through the inherited SetState; StartFight enters START, then a
 * coroutine waits out that clip's length before calling ResetAnimation.
 */
#pragma warning disable 0618

using UnityEngine;
using System.Collections;

namespace LanbeTia.Unity.Mmaf
{
    public class RefereeController : FighterController
    {
        public void SnapToStart()
        {
            SetState(ebAnimations.DEFAULT);
        }

        public void StartFight()
        {
            SetState(ebAnimations.START);
            StartCoroutine(OnWalkinDone());
        }

        IEnumerator OnWalkinDone()
        {
            // Waiting a frame lets the animator enter START before its clip length is read.
            yield return new WaitForEndOfFrame();

            if (m_Animator != null)
            {
                AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
                float time = info.length;
                yield return new WaitForSeconds(time);
            }

            ResetAnimation();
        }

        public void DescisionIdle()
        {
            // Stopping coroutines keeps a pending START timer from calling ResetAnimation after
            // idle is set.
            StopAllCoroutines();
            SetState(ebAnimations.IDLE);
        }

        public void RaiseLeft()
        {
           SetState(ebAnimations.JUDGELEFT);
        }
        
        public void RaiseRight()
        {
            SetState(ebAnimations.JUDGERIGHT); 
        }
    }
}

/*
 * Switches an idle pleb between random idle types on a timer. Initialise puts the animator back
 * into idle and starts the timer with a random duration from GetRandom(2, 5). Each completion
 * re-arms the timer with a new duration. While m_InIdle is set it turns idle off and picks a
 * random type; otherwise it calls Initialise. ResetAnimation sets m_InIdle when an animator exists
 * and nothing clears it, so from then on every completion plays a new type.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace LanbeTia.Unity.Mmaf
{
    public class IdlePlebController : PlebController
    {
        private Timer m_Timer;

        private bool m_InIdle = false;

        protected override void Awake()
        {
            base.Awake();
            m_Timer = new Timer(5f, OnTimerComplete);
        }

        private void Update()
        {
            m_Timer.Update(Time.deltaTime);
        }

        public override void Initialise(double startPos)
        {
            ResetAnimation();
            m_Timer.Initialise(Utilities.GetRandom(2, 5));
            m_Timer.Toggle(true);
        }

        private void OnTimerComplete()
        {
            m_Timer.Reset();
            m_Timer.Initialise(Utilities.GetRandom(2, 5));

            if (m_InIdle)
            {
                PlayNewIdle();
            }
            else
            {
                Initialise(0d);
            }
        }

        private void PlayNewIdle()
        {
            var type = Utilities.GetRandom(1, 5);
            if (m_Animator != null)
            {
                m_Animator.SetBool("idle", false);
                m_Animator.SetInteger("type", type);
            }
        }

        public void ResetAnimation()
        {
            if (m_Animator != null)
            {
                m_InIdle = true;
                m_Animator.SetBool("idle", true);
                m_Animator.SetBool("left", false);
                m_Animator.SetInteger("type", 0);
            }
        }
    }
}

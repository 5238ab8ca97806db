/*
 * Drives a wrestling pleb that swaps between Type 1 and 2 every ten seconds, retriggering Play
 * with the Success flag from m_IsWinner.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace LanbeTia.Unity.Mmaf
{
    public class WrestlingPlebController : PlebController
    {
        [SerializeField]
        private bool m_IsWinner = false;

        private Timer m_Timer;
        private int m_StartPos;

        protected override void Awake()
        {
            base.Awake();
            m_Timer = new Timer(10f, OnTimerComplete);
        }

        private void Update()
        {
            m_Timer.Update(Time.deltaTime);
        }

        public override void Initialise(double startPos)
        {
            // The cast truncates, so a start of 1.7 gives 1.
            m_StartPos = (int)startPos;

            m_Animator.SetTrigger("Play");
            m_Animator.SetInteger("Type", m_StartPos);
            m_Animator.SetBool("Success", m_IsWinner);

            m_Timer.Toggle(true);
        }

        private void OnTimerComplete()
        {
            m_Timer.Toggle(false);
            m_Timer.Reset();

            // Any value other than 1 becomes 1; when a PlebPairController passes both plebs the
            // same start, the pair stays on the same Type.
            if (m_StartPos == 1)
            {
                m_StartPos = 2;
            }
            else
            {
                m_StartPos = 1;
            }

            Initialise(m_StartPos);
        }
    }
}

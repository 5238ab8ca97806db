/*
 * Alternates a focus pleb between positions 1 and 2 every five seconds, with the IsCoach flag
 * taken from the inspector. Initialise stores the start position and sets State to 0. Each timer
 * completion flips the position, then Play sets it as State and fires the Play trigger.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace LanbeTia.Unity.Mmaf
{
    public class FocusPlebController : PlebController
    {
        [SerializeField]
        private bool m_IsCoach = false;

        private Timer m_Timer;
        private int m_StartPos;

        protected override void Awake()
        {
            base.Awake();
            m_Timer = new Timer(5.0f, OnTimerComplete);
        }

        private void Update()
        {
            m_Timer.Update(Time.deltaTime);
        }

        public override void Initialise(double startPos)
        {
            m_StartPos = (int)startPos;
            m_Animator.SetInteger("State", 0);
            m_Animator.SetBool("IsCoach", m_IsCoach);
            m_Timer.Toggle(true);
        }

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

            // Any value other than 1 becomes 1: a start of 0 plays 1, 2, 1…, while a start of 1
            // plays 2, 1, 2….
            if (m_StartPos == 1)
            {
                m_StartPos = 2;
            }
            else
            {
                m_StartPos = 1;
            }

            Play();
        }
    }
}

/*
 * Plays random bag animations on a repeating timer: Initialise fires the Play trigger with a
 * random Type and starts the timer, and each completion restarts the cycle.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace LanbeTia.Unity.Mmaf
{
    public class BagPlebController : PlebController
    {
        private Timer m_Timer;

        protected override void Awake()
        {
            base.Awake();
            m_Timer = new Timer(Utilities.GetRandom(4, 12), OnTimerComplete);
        }

        private void Update()
        {
            m_Timer.Update(Time.deltaTime);
        }

        public override void Initialise(double value)
        {
            m_Animator.SetTrigger("Play");
            m_Animator.SetInteger("Type", Utilities.GetRandom(1, 6));
            m_Timer.Toggle(true);
        }

        private void OnTimerComplete()
        {
            m_Timer.Toggle(false);
            m_Timer.Reset();
            // A fresh random duration is drawn every cycle instead of reusing the one chosen in
            // Awake.
            m_Timer.Initialise(Utilities.GetRandom(4, 12));
            Initialise(0d);
        }
    }
}
